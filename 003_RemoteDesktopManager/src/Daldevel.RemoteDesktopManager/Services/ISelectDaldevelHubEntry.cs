namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISelectDaldevelHubEntry
    {
        bool Canceled { get; set; }

        Daldevel.RemoteDesktopManager.Business.Connection SelectedEntry { get; set; }
    }
}
