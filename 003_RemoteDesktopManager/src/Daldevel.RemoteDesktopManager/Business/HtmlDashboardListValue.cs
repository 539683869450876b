namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A line of a dashboard list: an image, a name with its value and description, where it leads, and, for requests, where approving or rejecting it leads.
    /// </summary>
    public class HtmlDashboardListValue
    {
        #region Constructors
        public HtmlDashboardListValue(string name, string value, string description, string uri, string image, string imageApproveOverride = null, string imageRejectOverride = null, string uriApprove = null, string uriReject = null)
        {
            this.Name = name;
            this.Value = value;
            this.Description = description;
            this.Uri = uri;
            this.Image = image;
            this.ImageApproveOverride = imageApproveOverride;
            this.ImageRejectOverride = imageRejectOverride;
            this.UriApprove = uriApprove;
            this.UriReject = uriReject;
        }
        #endregion

        #region Properties
        public string Description { get; }

        public string Image { get; }

        public string ImageApproveOverride { get; }

        public string ImageRejectOverride { get; }

        public string Name { get; }

        public string Uri { get; }

        public string UriApprove { get; }

        public string UriReject { get; }

        public string Value { get; }
        #endregion
    }
}
