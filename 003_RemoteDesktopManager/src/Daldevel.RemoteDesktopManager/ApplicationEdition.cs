namespace Daldevel.RemoteDesktopManager
{
    public enum ApplicationEdition
    {
        Enterprise,
    }
}
