namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How much of an entry an HTML export shows: the main fields with their sections, or every field.
    /// </summary>
    public enum HtmlExportMode
    {
        Expanded,
        Full
    }
}
