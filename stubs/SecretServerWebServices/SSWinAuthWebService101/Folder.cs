// Stand-in for the Secret Server Windows-authentication web-service proxy (SSWinAuthWebService, SOAP): a folder of secrets.
namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService101
{
    public class Folder
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int ParentFolderId { get; set; }
    }
}
