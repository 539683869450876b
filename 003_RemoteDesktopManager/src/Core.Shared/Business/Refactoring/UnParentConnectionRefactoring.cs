/*
 * Detaches the selected sub-connections from their parents after the user confirms. DoExecute
 * collects the distinct parent IDs first and hands the selection to
 * ActionService.UnParentSubConnections. It records every connection returned as edited and marks
 * all of them except the former parents for selection. IsEnabled requires the selection to consist
 * only of children. Visibility depends on administrator status or the private data source.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class UnParentConnectionRefactoring : RefactoringAction
    {
        public UnParentConnectionRefactoring() : base()
        {
            this.Name = "UnParentConnection";
            this.Category = BatchActionCategory.Parent;

            LargeImage = ImageResources.RibbonRefactorUnParentLarge;
            SmallImage = ImageResources.RibbonRefactorUnParentLarge;

            Text = UIResources.lblUnParentConnection;
            GroupName = GroupName_SubConnection;
            TextRibbon = UIResources.lblUnParent;
        }

        public override bool IsEnabled(ConnectionControlStates states)
        {
            if (states == null || states.IsGroupSelected)
                return false;
            
            return states.IsAllChildren;
        }

        public override bool IsVisible(ConnectionControlStates states)
        {
            if (states == null)
                return false;

            return SecurityManager.IsAdministrator || Kernel.PrivateConnectionService.IsCurrent;
        }

        protected override bool DoExecute(Connection[] connections)
        {
            Reset();

            if (connections == null)
                return false;

            // Declining the confirmation returns false with nothing recorded.
            if (!Kernel.UIService.ShowConfirmationMessage(MsgResources.DoYouReallyWantToUnParentTheSelectedEntries, false, MessageBoxIcon.Question))
                return false;

            // Gathered before UnParentSubConnections runs, while each selected entry's Parent is
            // still set as selected. ExcludeConnections then drops any returned connection with
            // one of these IDs from the to-select list. All returned connections are still
            // recorded as edited; if a former parent P is returned, it is edited but not selected.
            List<Guid> parentIDs = GetParentIDs(connections);
            Connection[] convertedConnections = Kernel.ActionService.UnParentSubConnections(connections);

            if (convertedConnections == null)
                return false;

            Connection[] excludedConnections = ExcludeConnections(parentIDs, convertedConnections);

            MarkAsEdited(convertedConnections);
            MarkAsToSelect(excludedConnections);

            return true;
        }

        /// <summary>
        /// Skips entries without a parent and adds each parent ID once, so two siblings of one
        /// parent give a one-item list.
        /// </summary>
        private List<Guid> GetParentIDs(IEnumerable<Connection> connections)
        {
            List<Guid> list = new List<Guid>();

            foreach (Connection connection in connections)
            {
                if (connection.Parent != null && !list.Contains(connection.Parent.ID))
                {
                    list.Add(connection.Parent.ID);
                }
            }

            return list;
        }
    }
}
