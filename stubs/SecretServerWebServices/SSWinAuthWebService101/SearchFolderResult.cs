// Stand-in for the Secret Server Windows-authentication web-service proxy (SSWinAuthWebService, SOAP): the folders found, or the errors.
namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService101
{
    public class SearchFolderResult
    {
        public string[] Errors { get; set; }

        public Folder[] Folders { get; set; }
    }
}
