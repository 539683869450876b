/*
 * Data for one dashboard row: strings for details, image, SVG, title, URL and value, plus optional
 * action buttons.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class DashboardEntryItem
    {
        public ActionButton[] ActionButtons { get; set; }
        public string Details;
        public string ImageData;
        public string SVGData;
        public string Title;
        public string Url;
        public string Value;
    }
}
