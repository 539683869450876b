namespace Daldevel.RemoteDesktopManager.Constants
{
    public enum ClientCertificateAuthentication
    {
        None,
        ThumbPrint,
    }
}
