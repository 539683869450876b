/*
 * Plain data holder for a link message, SVG data and a URL string.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class ActionButton
    {
        public string LinkMessage { get; set; }
        public string SVGData { get; set; }
        public string Url { get; set; }
    }
}
