namespace Daldevel.RemoteDesktopManager.Business
{
    public interface IApplicationDescriptor
    {
        string ApplicationTag { get; }

        string DefaultExtension { get; }

        string[] DefaultFilter { get; }

        string WebSiteDownload { get; }

        string WebSiteForum { get; }

        string WebSiteHelp { get; }

        string WebSiteHome { get; }

        string[] ImportFilter { get; }

        bool IsValidConnectionType(ConnectionType connectionType);
    }
}
