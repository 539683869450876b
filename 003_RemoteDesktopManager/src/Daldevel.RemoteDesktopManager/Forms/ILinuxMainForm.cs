namespace Daldevel.RemoteDesktopManager.Forms
{
    /// <summary>
    /// The main window of the Linux client, as the managers see it.
    /// </summary>
    public interface ILinuxMainForm : IMainForm, IConnectionSource
    {
        new Business.Connection CurrentConnectionWithGroup { get; }

        string Filter { get; set; }

        ITreeConnectionSource TreeSource { get; }

        void ApplyFilter();

        void DisableSetControlStates();

        void EnableSetControlStates(bool shouldSetControlStates);

        /// <summary>
        /// The main window's GDK window, whose state (iconified, withdrawn) the callers read.
        /// </summary>
        Gdk.Window GetMainWindow();

        void Lock();

        new string CurrentGroup { get; }

        new void RefreshDashboard();

        void RefreshViewChangeRepository(bool changingRepository);

        void ReinitializeWindow();

        void SaveLayout();

        void SaveTreeState();

        new void SelectGroup(string group, ConnectionRootType rootType);

        void SetControlStates();

        bool Unlock();
    }
}
