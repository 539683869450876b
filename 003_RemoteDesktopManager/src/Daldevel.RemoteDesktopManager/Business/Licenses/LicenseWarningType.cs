namespace Daldevel.RemoteDesktopManager.Business.Licenses
{
    public enum LicenseWarningType
    {
        RdmLicenseExpired,
        RdmLicenseExpiring,
        DataSourceLicenseExpired,
        DataSourceLicenseExpiring,
    }
}
