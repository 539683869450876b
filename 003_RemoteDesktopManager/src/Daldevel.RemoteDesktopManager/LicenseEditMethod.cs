namespace Daldevel.RemoteDesktopManager
{
    public enum LicenseEditMethod
    {
        Unknown,
        ModifyLicenseOnServer,
        Product
    }
}
