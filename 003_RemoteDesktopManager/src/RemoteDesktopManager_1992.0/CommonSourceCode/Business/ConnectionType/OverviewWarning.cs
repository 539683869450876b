/*
 * A warning shown in the overview: a title, a state title and a color string, all three set by the
 * constructor.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class OverviewWarning
    {
        
        public string StateColor;
        
        public string StateTitle;
        
        public string Title;

        public OverviewWarning(string title, string stateTitle, string color)
        {
            Title = title;
            StateTitle = stateTitle;
            StateColor = color;
        }
    }
}
