namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How entries are written as an HTML page.
    /// </summary>
    public class HtmlExportParameters
    {
        #region Properties
        public HtmlExportAppearance Appearance { get; set; }

        public HtmlExportMode Mode { get; set; }

        public bool ShowState { get; set; }
        #endregion
    }
}
