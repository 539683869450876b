namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    /// <summary>
    /// A field of a Secret Server secret, as its REST API gives it.
    /// </summary>
    public class RestSecretItem
    {
        public string FieldDescription { get; set; }
        public int? FieldID { get; set; }
        public string FieldName { get; set; }
        public int? FileAttachmentID { get; set; }
        public string Filename { get; set; }
        public bool? IsFile { get; set; }
        public bool? IsNotes { get; set; }
        public bool? IsPassword { get; set; }
        public int? ItemID { get; set; }
        public string ItemValue { get; set; }
        public string Slug { get; set; }
    }
}
