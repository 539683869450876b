namespace Daldevel.RemoteDesktopManager
{
    public enum SmartCardCertificateMethod
    {
        Auto,
    }
}
