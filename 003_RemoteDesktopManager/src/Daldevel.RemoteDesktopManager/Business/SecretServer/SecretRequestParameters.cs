namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    /// <summary>
    /// The filter of a secret search on the Secret Server REST API.
    /// </summary>
    public class SecretRequestParameters
    {
        public int? FolderID { get; set; }
        public bool IncludeSubFolders { get; set; }
        public bool IsExactMatch { get; set; }
        public string SearchText { get; set; }
    }
}
