namespace Daldevel.RemoteDesktopManager
{
    public enum PDFViewerType
    {
        Default,
        Native,
    }
}
