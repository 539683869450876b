// Stand-in for the Secret Server web-service proxy (SSWebService, SOAP): a folder of secrets.
namespace Daldevel.RemoteDesktopManager.SSWebService101
{
    public class Folder
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int ParentFolderId { get; set; }
    }
}
