// Stand-in for the Secret Server web-service proxy (SSWebService, SOAP): the content of a file field.
namespace Daldevel.RemoteDesktopManager.SSWebService101
{
    public class FileDownloadResult
    {
        public byte[] FileAttachment { get; set; }
    }
}
