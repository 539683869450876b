namespace Daldevel.RemoteDesktopManager
{
    public enum SaveUserElement
    {
        All
    }
}
