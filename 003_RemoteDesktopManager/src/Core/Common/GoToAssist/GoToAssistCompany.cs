/*
 * Holds a GoToAssist company's id and name, both starting as empty strings.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class GoToAssistCompany
    {
        public GoToAssistCompany()
        {
            this.CompanyName = string.Empty;
            this.CompanyId = string.Empty;
        }

        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
    }
}
