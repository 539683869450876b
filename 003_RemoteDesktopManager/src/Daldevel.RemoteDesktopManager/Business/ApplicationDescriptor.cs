namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Remote Desktop Manager as an application of the suite.
    /// </summary>
    public class ApplicationDescriptor : IApplicationDescriptor
    {
        public string ApplicationTag => "RDM";

        public string DefaultExtension => ".rdm";

        public string WebSiteDownload => "https://remotedesktopmanager.com/home/download";

        public string WebSiteForum => "https://forum.remotedesktopmanager.com";

        public string WebSiteHelp => "https://help.remotedesktopmanager.com";

        public string WebSiteHome => "https://remotedesktopmanager.com";

        public string[] DefaultFilter => new[] { this.DefaultExtension.TrimStart('.') };

        public string[] ImportFilter => new[] { "rdm", "json", "xml" };

        public bool IsValidConnectionType(ConnectionType connectionType)
        {
            return System.Enum.IsDefined(typeof(ConnectionType), connectionType);
        }
    }
}
