namespace Daldevel.RemoteDesktopManager.Managers
{
    public enum LinkedConnectionInfoOrigin
    {
        BaseProperty,
        ConnectionOverride,
    }
}
