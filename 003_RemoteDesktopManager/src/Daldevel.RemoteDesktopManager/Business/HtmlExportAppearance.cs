namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The colours of an HTML export: light or dark, after the program's theme.
    /// </summary>
    public enum HtmlExportAppearance
    {
        Normal,
        Dark
    }
}
