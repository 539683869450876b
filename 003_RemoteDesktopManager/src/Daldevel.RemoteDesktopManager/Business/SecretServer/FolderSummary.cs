namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    /// <summary>
    /// A Secret Server folder, as its REST API lists it.
    /// </summary>
    public class FolderSummary
    {
        public string FolderName { get; set; }
        public string FolderPath { get; set; }
        public int? FolderTypeID { get; set; }
        public int? ID { get; set; }
        public bool? InheritPermissions { get; set; }
        public bool? InheritSecretPolicy { get; set; }
        public int? ParentFolderID { get; set; }
        public int? SecretPolicyID { get; set; }
    }
}
