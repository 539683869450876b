namespace Daldevel.RemoteDesktopManager.Forms
{
    public interface IMainForm
    {
        string CurrentGroup { get; }

        void LoadAllConnectionView(bool refresh);

        void RefreshDataSources();

        void RefreshRepositories();

        void RefreshDashboard();
    }
}
