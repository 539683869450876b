// Stand-in for the Secret Server web-service proxy (SSWebService, SOAP): the folders found, or the errors.
namespace Daldevel.RemoteDesktopManager.SSWebService101
{
    public class SearchFolderResult
    {
        public string[] Errors { get; set; }

        public Folder[] Folders { get; set; }
    }
}
