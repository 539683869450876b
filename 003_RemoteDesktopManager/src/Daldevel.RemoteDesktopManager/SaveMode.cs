namespace Daldevel.RemoteDesktopManager
{
    public enum SaveMode
    {
        Add,
        Edit,
        Delete,
    }
}
