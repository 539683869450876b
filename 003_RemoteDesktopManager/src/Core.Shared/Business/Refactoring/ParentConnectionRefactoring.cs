/*
 * Makes the selected entries sub-connections of another top-level entry. GetNewParent offers every
 * top-level entry outside the selection and lets the user pick one, along with the credential and
 * VPN inheritance options. It resolves the pick to the stored connection by ID. DoExecute
 * remembers the parent's existing child IDs and hands the work to ActionService.ParentConnections.
 * It then keeps only the children not in that list and clears their group. Finally it records the
 * parent as edited, the original selection as deleted and the new children for selection.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ParentConnectionRefactoring : RefactoringAction
    {
        public ParentConnectionRefactoring() : base()
        {
            this.Name = "ParentConnection";
            this.Category = BatchActionCategory.Parent;

            LargeImage = ImageResources.RibbonRefactorParentLarge;
            SmallImage = ImageResources.RibbonRefactorParentSmall;

            Text = UIResources.lblParentConnection;
            GroupName = GroupName_SubConnection;
            TextRibbon = UIResources.lblParent;
        }

        public override bool IsEnabled(ConnectionControlStates states)
        {
            if (states == null || states.IsGroupSelected)
                return false;

            // IsChildable must hold, and a selection containing a sub-connection, a parent or the
            // root is disabled.
            return states.IsChildable && !states.IsChildSelected && !states.IsParentSelected && !states.IsRootSelected;
        }

        public override bool IsVisible(ConnectionControlStates states)
        {
            if(states == null)
                return false;

            // Visibility depends only on the user's role or the data source, not on the selection.
            return SecurityManager.IsAdministrator || Kernel.PrivateConnectionService.IsCurrent;
        }

        protected override bool DoExecute(Connection[] connections)
        {
            Reset();

            if (connections == null)
                return false;
            
            bool useParentCredentials, useInheritedVPN;
            Connection newParent = GetNewParent(connections, out useParentCredentials, out useInheritedVPN);

            if (newParent == null)
                return false;

            // Snapshot of the children the parent already has, taken before ParentConnections adds
            // more. If the parent has A and B and two entries are parented, the later filter
            // returns only the two new children instead of all four.
            List<Guid> parentIDs = new List<Guid>();

            foreach (Connection subConnection in newParent.ChildrenSorted)
            {
                parentIDs.Add(subConnection.ID);
            }

            Connection parent = Kernel.ActionService.ParentConnections(newParent, connections, useParentCredentials, useInheritedVPN);
            
            if (parent == null)
                return false;

            Connection[] convertedConnections = ExcludeConnections(parentIDs, parent.ChildrenSorted);

            foreach (Connection editedConnection in convertedConnections)
            {
                // Each newly attached sub-connection is given an empty group.
                editedConnection.Group = string.Empty;
            }

            MarkAsEdited(parent);
            // The originally selected objects are recorded as deleted, while the parent's new
            // children are recorded for selection.
            MarkAsDeleted(connections);
            MarkAsToSelect(convertedConnections);

            return true;
        }

        private Connection GetNewParent(Connection[] selectedConnections, out bool useParentCredentials, out bool useInheritedVPN)
        {
            // The out values are set before the dialog, so a cancel returns null with both flags
            // false.
            useParentCredentials = false;
            useInheritedVPN = false;
            IRefactoringSelectParentResult result = Kernel.UIService.ShowRefactoringSelectConnectionForParent(AvailableParents(selectedConnections));

            if (result.Canceled)
                return null;

            useParentCredentials = result.UseParentCredentials;
            useInheritedVPN = result.UseInheritedVPN;
            // The dialog works on the clones from AvailableParents, so the chosen item is resolved
            // back to the stored connection by its ID.
            return EngineCurrencyManager.DataSourceEngine.FindConnection(result.NewParent.ID, null);
        }
    }
}
