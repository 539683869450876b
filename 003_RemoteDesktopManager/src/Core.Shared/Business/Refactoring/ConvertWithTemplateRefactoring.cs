/*
 * Replaces each selected session with a new entry built from a template the user picks. DoExecute
 * calls ConvertWithTemplate, which shows the template dialog and looks the template up. It then
 * clones the template once per source connection and copies back the parts the dialog asked to
 * keep, plus the existing sub-connections and the creation metadata. The resulting array is
 * recorded through MarkAsEdited in the base class lists. A canceled dialog, a missing template ID
 * or an unknown template yields null, and nothing is recorded.
 */
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConvertWithTemplateRefactoring : RefactoringAction
    {
        public ConvertWithTemplateRefactoring() : base()
        {
            this.Name = "ApplyTemplate";
            this.Category = BatchActionCategory.Refactoring;

            LargeImage = ImageResources.RibbonRefactorTemplateLarge;
            SmallImage = ImageResources.RibbonRefactorTemplateSmall;

            Text = UIResources.mnuConvertWithTemplate;
            GroupName = GroupName_Template;
            TextRibbon = UIResources.pnlApply;
        }
        
        public override bool IsEnabled(ConnectionControlStates states)
        {
            // A group selection disables the command outright. Otherwise every selected item must
            // be a session, and no root or sub-connection may be among them.
            if (states == null || states.IsGroupSelected)
                return false;
            
            return states.IsAllSessionType && !states.IsRootSelected && !states.IsChildSelected;
        }


        public override bool IsVisible(ConnectionControlStates states)
        {
            // Hidden when nothing is selected. Otherwise it is visible only if every selected
            // connection passes the edit-permission check, so one read-only entry hides it for the
            // whole selection.
            if (states == null || states.IsGroupSelected || ArrayUtils.IsNullOrEmpty(states.CurrentConnections))
                return false;

            return states.CurrentConnections.All(CanBeConverted);
        }

        protected override bool DoExecute(Connection[] connections)
        {
            // Clears the added, edited, deleted and to-select lists so only this run's results are
            // reported.
            Reset();

            if (connections == null)
                return false;

            Connection[] convertedConnections = ConvertWithTemplate(connections);

            // Null means the dialog was canceled or no usable template was found. Returning false
            // before MarkAsEdited leaves the result lists empty.
            if (convertedConnections == null)
                return false;

            MarkAsEdited(convertedConnections);

            return true;
        }

        private static bool CanBeConverted(Connection connection)
        {
            // Blocks on the asynchronous permission task and returns its result.
            return SecurityManager.CanEdit(connection).Result;
        }

        private static Connection[] ConvertWithTemplate(Connection[] connections)
        {
            IConvertWithTemplateResult convertWithTemplateResult = Kernel.UIService.ShowRefactoringConvertWithTemplate();

            if (convertWithTemplateResult.Canceled)
                return null;

            // A dialog that was not canceled can still return no template ID; that case is treated
            // like a cancel.
            if (convertWithTemplateResult.TemplateID == null)
                return null;

            Connection template = Kernel.TemplateService.FindTemplate(convertWithTemplateResult.TemplateID);

            if (template == null)
                return null;

            List<Connection> list = new List<Connection>();

            foreach (Connection connection in connections)
            {
                // A separate clone is made for each source, so selecting three sessions yields
                // three new entries that all start from the same template. The second Clone
                // argument follows the dialog's choice to include the template's own
                // sub-connections.
                Connection newConnection = (Connection)template.Clone(true, convertWithTemplateResult.AddTemplateSubConnections);
                Kernel.TemplateService.SetTemplateSourceID(newConnection, true);

                // Copies host, credentials, description, group, VPN, information and custom image
                // from the source entry, but only for the parts the dialog marked to keep. The
                // single KeepCredentials choice is passed for all three credential-related
                // parameters.
                Kernel.TemplateService.ApplySpecificSettingsToTemplate(newConnection, connection, convertWithTemplateResult.KeepHost,
                    convertWithTemplateResult.KeepCredentials, convertWithTemplateResult.KeepCredentials, convertWithTemplateResult.KeepCredentials,
                    convertWithTemplateResult.KeepDescription, convertWithTemplateResult.KeepGroup, convertWithTemplateResult.KeepVPN,
                   convertWithTemplateResult.KeepInformation, convertWithTemplateResult.KeepCustomImage);

                // Unless the user chose to drop them, the source's children are attached to the
                // new entry in ChildrenSorted order.
                if (!convertWithTemplateResult.ClearCurrentSubConnections)
                {
                    foreach (Connection subConnection in connection.ChildrenSorted)
                    {
                        newConnection.AddChild(subConnection);
                    }
                }
                
                // The new entry keeps the source's author and creation time. Every template marker
                // is cleared so it is stored as a normal entry rather than as another template.
                newConnection.CreatedBy = connection.CreatedBy;
                newConnection.CreationDateTime = connection.CreationDateTime;
                newConnection.SharedTemplate = false;
                newConnection.LocalTemplate = false;
                newConnection.TemplateGroup = null;
                newConnection.TemplateGroupData = null;
                newConnection.TemplateName = string.Empty;

                list.Add(newConnection);
            }

            return list.ToArray();
        }
    }
}
