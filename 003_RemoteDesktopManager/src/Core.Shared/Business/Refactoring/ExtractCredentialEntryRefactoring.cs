/*
 * Moves the user name, domain and password of one selected entry into a new credential entry and
 * links the entry to it. ExtractAndApplyCredentialEntry drives the flow: it shows the extraction
 * dialog and builds the credential entry through the base class helpers. It can also find other
 * editable entries holding the same credentials and let the user choose which of them to relink.
 * It then records the edits and the addition and reports the count. A canceled dialog at either
 * step, or a source with empty credentials, ends the run with nothing recorded.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;


namespace Daldevel.RemoteDesktopManager.Business
{
    public class ExtractCredentialEntryRefactoring : RefactoringAction
    {
        public ExtractCredentialEntryRefactoring() : base()
        {
            this.Name = "CredentialEntry";
            this.Category = BatchActionCategory.Extract;

            LargeImage = ImageResources.RibbonExtractCredentialsLarge;
            SmallImage = ImageResources.RibbonExtractCredentialsSmall;

            Text = UIResources.mnuExtractCredentialEntry;
            GroupName = GroupName_Extractors;
            TextRibbon = UIResources.pnlCredentialEntry;
        }

        public override bool IsEnabled(ConnectionControlStates states)
        {
            if (states == null || states.IsGroupSelected)
                return false;

            // Requires exactly one session-type entry with a user name. A selection of two is
            // disabled even if both qualify.
            return states.IsSessionType && states.HasUserName && states.CurrentConnections != null && states.CurrentConnections.Length == 1;
        }

        public override bool IsVisible(ConnectionControlStates states)
        {
            // Data entries also qualify here, but email account data entries are excluded by their
            // type name. Visibility then depends on edit rights.
            if (states?.CurrentConnection == null || states.IsGroupSelected || !states.IsSingle || (!states.IsSessionType && !states.IsDataEntry) || !states.HasUserName || states.CurrentConnection.ConnectionTypeName == BusinessResources.DataEntryConnectionType_EmailAccount)
                return false;

            return SecurityManager.CanEdit(states.CurrentConnection).Result;
        }

        protected override bool DoExecute(Connection[] connections)
        {
            Reset();

            if (connections == null || connections.Length != 1)
                return false;

            return ExtractAndApplyCredentialEntry(connections[0]);
        }


        private bool ExtractAndApplyCredentialEntry(Connection selectedConnection)
        {
            string newCredentialEntryName;
            bool applyToAllMatchingSession, createCredentialInSameGroup;

            IExtractCredentialResult result = Kernel.UIService.ShowRefactoringExtractCredentialEntry(selectedConnection);
            // A null result is the canceled dialog.
            if (result == null)
                return false;

            newCredentialEntryName = result.NewCredentialEntryName;
            createCredentialInSameGroup = result.CreateCredentialInSameGroup;
            applyToAllMatchingSession = result.ApplyToAllMatchingSession;

            string newGroupName = string.Empty;

            // The credential entry goes into the group currently shown in the main form only when
            // asked; otherwise its group stays an empty string.
            if (createCredentialInSameGroup)
            {
                newGroupName = Kernel.UIService.FrmMain.CurrentGroup;
            }

            Connection newCredentialEntry = GetNewCredentialEntryFromConnection(selectedConnection, newCredentialEntryName, newGroupName);

            // GetNewCredentialEntryFromConnection returns null when the credentials extracted from
            // the source are empty.
            if (newCredentialEntry == null)
                return false;

            int nbSessionUsingSameCredentials = 0;

            if (applyToAllMatchingSession)
            {
                // The new entry's ID exists before it is recorded as added, so matching entries
                // can be pointed at it now. A null return means the user canceled the list of
                // matches, and the whole extraction is dropped. An empty array just means there
                // were no matches.
                Connection[] connections = SearchAndApplyToAllMatchingSession(this, selectedConnection, newCredentialEntry.ID.ToString());

                if (connections == null)
                    return false;

                foreach (Connection itemToEdit in connections)
                {
                    AttachCredentialEntryToConnection(itemToEdit, newCredentialEntry);
                }

                MarkAsEdited(connections);
                nbSessionUsingSameCredentials = connections.Length;
            }

            // Must stay after the entry is built and the search has run. Both read the source's
            // credentials, which AttachCredentialEntryToConnection clears here.
            AttachCredentialEntryToConnection(selectedConnection, newCredentialEntry);
            MarkAsEdited(selectedConnection);
            MarkAsAdded(newCredentialEntry);

            if (nbSessionUsingSameCredentials == 0)
            {
                Kernel.UIService.ShowMessage(MsgResources.CredentialEntryHasBeenCreatedSuccesfullyAndSessionHasBeenLinkedToIt);
            }
            else
            {
                // The count includes the source entry, so two relinked matches produce a message
                // saying three entries were linked.
                Kernel.UIService.ShowMessage(string.Format(MsgResources.CredentialEntryHasBeenCreatedSuccesfullyAndXsessionsHaveBeenLinkedToIt, nbSessionUsingSameCredentials + 1));
            }

            return true;
        }
    }
}
