/*
 * Moves the VPN settings of one selected session into a new VPN entry and points the session at
 * it. IsEnabled and IsVisible require a single session without an existing-session VPN. Visibility
 * also excludes sessions whose VPN application is RDMVPNEntry, and requires edit rights on the
 * session and add rights in its group. ExtractAndApplyVPN asks for a name and builds the VPN entry
 * with GetNewVpnFromConnection. It records the new entry as added, rewires the session's VPN with
 * AttachExistingVpnToConnection and records the session as edited.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ExtractVPNRefactoring : RefactoringAction
    {
        public ExtractVPNRefactoring() : base()
        {
            this.Name = "VPN";
            this.Category = BatchActionCategory.Extract;

            LargeImage = ImageResources.RibbonExtractVPNLarge;
            SmallImage = ImageResources.RibbonExtractVPNSmall;

            Text = UIResources.mnuExtractVPN;
            GroupName = GroupName_Extractors;
            TextRibbon = UIResources.pnlHomeVPN;
        }

        public override bool IsEnabled(ConnectionControlStates states)
        {
            if (states == null || states.IsGroupSelected)
                return false;

            return states.IsSessionType && states.HasNoExistingSessionVPN && states.CurrentConnections != null && states.CurrentConnections.Length == 1;
        }

        public override bool IsVisible(ConnectionControlStates states)
        {
            if (states?.CurrentConnection == null || !states.IsSingle || states.IsGroupSelected || !states.IsSessionType
                || !states.HasNoExistingSessionVPN || states.CurrentConnection.VPN.Application == VPNApplication.RDMVPNEntry)
                return false;

            return SecurityManager.CanEdit(states.CurrentConnection).Result && SecurityManager.CanAddInGroup(states.CurrentConnection.Group).Result;
        }

        protected override bool DoExecute(Connection[] connections)
        {
            Reset();

            // Only a single-entry array is handled. Null, empty or multi-entry input returns false
            // with nothing recorded.
            if (connections == null || connections.Length != 1)
                return false;
            
            return ExtractAndApplyVPN(connections[0]);
        }
        
        private bool ExtractAndApplyVPN(Connection selectedConnection)
        {
            string vpnEntryName = Kernel.UIService.ShowRefactoringNewVPNEntry(selectedConnection);

            // A null name means the naming dialog was canceled, and nothing is created.
            if (vpnEntryName == null)
                return false;

            // Built before the session is rewired, because GetNewVpnFromConnection reads the
            // session's current VPN settings. These include its VPN credential ID, which
            // AttachExistingVpnToConnection then clears.
            Connection newVpn = GetNewVpnFromConnection(selectedConnection, vpnEntryName);
            
            MarkAsAdded(newVpn);

            AttachExistingVpnToConnection(selectedConnection, newVpn);
            MarkAsEdited(selectedConnection);

            Kernel.UIService.ShowMessage(MsgResources.VPNEntryHasBeenCreatedSuccesfullyAndSessionHasBeenLinkedToIt);

            return true;
        }
    }
}
