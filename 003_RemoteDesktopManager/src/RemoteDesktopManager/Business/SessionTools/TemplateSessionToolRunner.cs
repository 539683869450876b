/*
 * Opens a connection built from a template for a session. The template found by the tool's
 * TemplateID is cloned and given the session's specific settings. The clone is opened once the
 * session's credentials are prepared. A missing ID, a missing template or a failed credential step
 * ends the run with nothing opened.
 */
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class TemplateSessionToolRunner : BaseSessionToolRunner
    {
        public override ToolExecuteResult Execute(Connection sessionToolConnection, Connection session)
        {
            if (string.IsNullOrEmpty(sessionToolConnection.Tools.TemplateID))
            {
                return null;
            }

            var replaceConnectionHost = !sessionToolConnection.Tools.KeepTemplateHost;

            var templateConnection = TemplateService.FindTemplate(sessionToolConnection.Tools.TemplateID);
            if (templateConnection == null)
            {
                return null;
            }

            // Reassigning the parameter affects only this method; the caller's tool connection is
            // untouched.
            sessionToolConnection = templateConnection.Clone(false);
            TemplateService.ApplySpecificSettingsToTemplate(sessionToolConnection, session, replaceConnectionHost);

            if (!SessionToolManager.PrepareCredentials(session))
            {
                return null;
            }

            ActionService.OpenConnection(sessionToolConnection);
            return null;
        }
    }
}
