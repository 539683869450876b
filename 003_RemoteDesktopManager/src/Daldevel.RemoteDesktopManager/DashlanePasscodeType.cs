namespace Daldevel.RemoteDesktopManager
{
    public enum DashlanePasscodeType
    {
        Email,
        GoogleAuth,
    }
}
