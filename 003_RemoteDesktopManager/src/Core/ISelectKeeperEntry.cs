namespace Core
{
    public interface ISelectKeeperEntry
    {
        bool Canceled { get; }

        Daldevel.RemoteDesktopManager.Business.KeeperRecord SelectedEntry { get; }
    }
}
