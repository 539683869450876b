namespace Daldevel.RemoteDesktopManager
{
    public enum UserLicenceTypeMode
    {
        Lite
    }
}
