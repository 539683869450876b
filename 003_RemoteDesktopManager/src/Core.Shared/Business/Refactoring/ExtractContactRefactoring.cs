/*
 * Creates a standalone contact entry from the contact details stored on one selected connection.
 * IsEnabled and IsVisible require exactly one non-contact entry that has contact data. Visibility
 * also requires edit rights plus administrator status or the private data source.
 * ExtractContactDefault clones the entry, turns the clone into a contact named from its contact
 * label and records it as added. The source connection itself is neither changed nor recorded.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ExtractContactRefactoring : RefactoringAction
    {
        public ExtractContactRefactoring() : base()
        {
            this.Name = "ContactDefault";
            this.Category = BatchActionCategory.Extract;

            LargeImage = ImageResources.RibbonExtractContactLarge;
            SmallImage = ImageResources.RibbonExtractContactSmall;

            Text = UIResources.mnuExtractContact;
            GroupName = GroupName_Extractors;
            TextRibbon = UIResources.gbContact;
        }
        
        public override bool IsEnabled(ConnectionControlStates states)
        {
            if (states == null || states.IsGroupSelected)
                return false;

            // Counts the selection directly, so two selected entries disable the command even if
            // both carry contact data.
            return !states.IsContact && states.HasContact && states.CurrentConnections != null && states.CurrentConnections.Length == 1;
        }

        public override bool IsVisible(ConnectionControlStates states)
        {
            if (states?.CurrentConnection == null || !states.IsSingle || states.IsGroupSelected || states.IsContact || !states.HasContact)
                return false;

            if (!SecurityRoleManager.CanEdit(states.CurrentConnection))
                return false;

            return SecurityManager.IsAdministrator || Kernel.PrivateConnectionService.IsCurrent;
        }

        protected override bool DoExecute(Connection[] connections)
        {
            Reset();

            // Only a single-entry array is handled. Null, empty or multi-entry input returns false
            // with nothing recorded.
            if (connections == null || connections.Length != 1)
                return false;

            return ExtractContactDefault(connections[0]);
        }

        private bool ExtractContactDefault(Connection selectedConnection)
        {
            // The contact data is checked on the connection itself as well; without it nothing is
            // created.
            if (!selectedConnection.MetaInformation.HasContact)
                return false;

            Connection newConnection = (Connection)selectedConnection.Clone(false, false);
            newConnection.ConnectionType = ConnectionType.Contact;
            // The new contact takes its display name from the clone's MetaInformation.NameLabel.
            newConnection.Name = newConnection.MetaInformation.NameLabel;
            MarkAsAdded(newConnection);

            return true;
        }
    }
}
