/*
 * Base for the refactoring commands. Each subclass supplies labels, images and a ribbon group in
 * its constructor, gates itself through IsEnabled and IsVisible, and does its work in DoExecute.
 * Callers run Execute, which clears the four result lists and then calls DoExecute. The subclass
 * reports what it changed through the MarkAs methods, and callers read the outcome from
 * AddedConnection, EditedConnection, DeletedConnection and ToSelectConnection. The protected
 * static helpers are shared building blocks for finding parents, matching credentials, creating
 * credential and VPN entries, and rewiring links between entries.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Drawing;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    public abstract class RefactoringAction
    {
        /// <summary>
        /// Result lists filled during one run. Reset empties them, and nothing deduplicates them,
        /// so marking an entry twice reports it twice.
        /// </summary>
        private readonly List<Connection> addedConnectionList = new List<Connection>();
        private readonly List<Connection> deletedConnectionList = new List<Connection>();
        private readonly List<Connection> editedConnectionList = new List<Connection>();
        private readonly List<Connection> toSelectConnectionList = new List<Connection>();

        /// <summary>
        /// Group names that subclasses assign to GroupName to cluster related commands.
        /// </summary>
        public const string GroupName_ConvertTo = "ConvertTo";
        public const string GroupName_Extractors = "Extractors";
        public const string GroupName_SubConnection = "SubConnection";
        public const string GroupName_Template = "Template";

        /// <summary>
        /// Each result property returns a new array copied from its list, so callers cannot change
        /// the recorded results through it, and every read allocates.
        /// </summary>
        public Connection[] AddedConnection => addedConnectionList.ToArray();

        public BatchActionCategory Category { get; set; }

        public Connection[] DeletedConnection => deletedConnectionList.ToArray();

        public Connection[] EditedConnection => editedConnectionList.ToArray();

        public string GroupName { get; protected set; }

        public Image LargeImage { get; protected set; }

        public string Name { get; protected set; }

        public Image SmallImage { get; protected set; }

        public string Text { get; protected set; }

        public string TextRibbon { get; protected set; }

        public Connection[] ToSelectConnection => toSelectConnectionList.ToArray();

        protected static void AttachCredentialEntryToConnection(Connection connection, Connection credentialEntry)
        {
            // Stored credentials are cleared first. The entry is then linked by the credential
            // entry's ID in string form, with an empty credential group.
            connection.ClearCredential();
            connection.CredentialConnectionID = credentialEntry.ID.ToString();
            connection.CredentialConnectionGroup = string.Empty;
        }

        protected static void AttachExistingVpnToConnection(Connection connection, Connection vpnEntry)
        {
            // An SSMVPN setting becomes RDMExistingSessionVPN; every other application becomes
            // External.
            if (connection.VPN.Application == VPNApplication.SSMVPN)
            {
                connection.VPN.Application = VPNApplication.RDMExistingSessionVPN;
            }
            else
            {
                connection.VPN.Application = VPNApplication.External;
            }

            connection.VPN.ApplicationSubType = string.Empty;
            connection.VPN.ExistingSessionID = vpnEntry.ID.ToString();
            // The VPN credential link is emptied here because GetNewVpnFromConnection already
            // moved it onto the new VPN entry.
            connection.VPN.VPNCredentialConnectionID = string.Empty;
        }

        protected static Connection[] AvailableParents(Connection[] selectedConnections)
        {
            // Returns clones with the original ID copied back, so the picker works on copies while
            // its choice still maps to a stored entry by ID.
            List<Connection> list = new List<Connection>();

            foreach (Connection connection in Kernel.ConnectionService.Connections)
            {
                // Skips sub-connections and any entry in the selection, so an entry is never
                // offered as its own parent.
                if (connection.Parent == null && !IsSelected(selectedConnections, connection.ID))
                {
                    Connection item = (Connection)connection.Clone(false, false);
                    item.ID = connection.ID;
                    list.Add(item);
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Keeps, in order, the entries whose ID is not in the list. With N entries and M IDs this
        /// makes up to N×M comparisons, because List.Contains scans linearly.
        /// </summary>
        protected static Connection[] ExcludeConnections(List<Guid> parentIDs, Connection[] convertedConnections)
        {
            List<Connection> list = new List<Connection>();

            foreach (Connection connection in convertedConnections)
            {
                if (!parentIDs.Contains(connection.ID))
                {
                    list.Add(connection);
                }
            }

            return list.ToArray();
        }

        protected static CredentialInfo GetCredentials(Connection connection)
        {
            // Always passes false as the second argument, and bundles the three values so they can
            // be compared with IsEquals or checked with IsEmpty.
            string domain = Kernel.ConnectionService.ExtractDomain(connection, false);
            string username = Kernel.ConnectionService.ExtractUserName(connection, false);
            string password = Kernel.ConnectionService.ExtractPassword(connection, false);

            return new CredentialInfo()
            {
                Domain = domain,
                UserName = username,
                Password = password
            };
        }

        /// <summary>
        /// Scans every connection except credential entries and the one with connectionID, keeping
        /// those whose credentials compare equal and that the user may edit.
        /// </summary>
        protected static Connection[] GetMatchingConnections(Guid connectionID, CredentialInfo credentialInfo)
        {
            List<Connection> list = new List<Connection>();

            foreach (Connection conn in Kernel.ConnectionService.Connections)
            {
                if (conn.ConnectionType != ConnectionType.CredentialEntry)
                {
                    CredentialInfo infos = GetCredentials(conn);

                    // The permission check runs last, so its task is only waited on for entries
                    // whose credentials already match.
                    if (infos.IsEquals(credentialInfo) && connectionID != conn.ID && SecurityManager.CanEdit(conn).Result)
                    {
                        list.Add(conn);
                    }
                }
            }

            return list.ToArray();
        }

        protected static Connection GetNewCredentialEntryFromConnection(Connection connection, string newCredentialEntryName, string group)
        {
            CredentialInfo info = GetCredentials(connection);

            // Empty credentials yield null, and callers treat that as nothing to extract.
            if (info.IsEmpty)
                return null;

            Connection credentialConnection = Kernel.ConnectionService.CreateConnectionInstance(ConnectionType.CredentialEntry, true);
            credentialConnection.Name = newCredentialEntryName;
            credentialConnection.Group = group;
            credentialConnection.Credentials.Domain = info.Domain;
            credentialConnection.Credentials.UserName = info.UserName;
            credentialConnection.Credentials.Password = info.Password;
            // The new entry holds the source's domain, user name and password directly, with
            // credential type None, in the given group.
            credentialConnection.Credentials.CredentialType = CredentialResolverConnectionType.None;

            return credentialConnection;
        }

        protected static Connection GetNewVpnFromConnection(Connection connection, string newVPNName)
        {
            // Copies the session's VPN settings into a new VPN entry in the main form's current
            // group. The copy is switched to launch-application mode and closes when all sessions
            // are closed.
            Connection vpnConnection = Kernel.ConnectionService.CreateConnectionInstance(ConnectionType.VPN, true);

            vpnConnection.Name = newVPNName;
            vpnConnection.Group = Kernel.UIService.FrmMain.CurrentGroup;
            // The session's VPN credential ID becomes the new entry's own credential link.
            vpnConnection.CredentialConnectionID = connection.VPN.VPNCredentialConnectionID;
            vpnConnection.VPN = connection.VPN.Clone();
            vpnConnection.VPN.Mode = VPNMode.LaunchApplication;
            vpnConnection.VPN.CloseMode = VPNCloseMode.WhenAllSessionAreClose;

            // Terminal settings come along only when the source VPN application is SSMVPN.
            if (connection.VPN.Application == VPNApplication.SSMVPN)
            {
                vpnConnection.Terminal = connection.Terminal.Clone();
            }

            return vpnConnection;
        }

        /// <summary>
        /// Linear search by ID; an empty sequence returns false.
        /// </summary>
        protected static bool IsSelected(IEnumerable<Connection> selected, Guid connectionID)
        {

            foreach (Connection connection in selected)
            {
                if (connection.ID == connectionID)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Empties the three credential fields but leaves other credential settings, such as
        /// CredentialType, as they are.
        /// </summary>
        protected static void RemoveCredentialEntry(Connection connection)
        {
            connection.Credentials.Domain = string.Empty;
            connection.Credentials.UserName = string.Empty;
            connection.Credentials.Password = string.Empty;
        }

        /// <summary>
        /// Empties the data entry login fields and removes the first email access details type, if
        /// there is one. The search ends before Remove, so the collection is not modified while
        /// foreach enumerates it.
        /// </summary>
        protected static void RemoveDataEntry(Connection connection)
        {
            connection.DataEntry.Domain = string.Empty;
            connection.DataEntry.UserName = string.Empty;
            connection.DataEntry.Password = string.Empty;

            DataEntryConnectionTypeInfo tempInfo = null;

            foreach (DataEntryConnectionTypeInfo info in connection.DataEntry.ConnectionTypes)
            {
                if (info.DataEntryConnectionType == DataEntryConnectionType.EmailAccessDetails)
                {
                    tempInfo = info;
                    break;
                }
            }

            if (tempInfo != null)
            {
                connection.DataEntry.ConnectionTypes.Remove(tempInfo);
            }
        }

        /// <summary>
        /// Same pattern as RemoveDataEntry, applied to the web login fields and the web access
        /// details type.
        /// </summary>
        protected static void RemoveWebEntry(Connection connection)
        {
            connection.DataEntry.WebDomain = string.Empty;
            connection.DataEntry.WebUserName = string.Empty;
            connection.DataEntry.WebPassword = string.Empty;

            DataEntryConnectionTypeInfo tempInfo = null;

            foreach (DataEntryConnectionTypeInfo info in connection.DataEntry.ConnectionTypes)
            {
                if (info.DataEntryConnectionType == DataEntryConnectionType.WebAccessDetails)
                {
                    tempInfo = info;
                    break;
                }
            }

            if (tempInfo != null)
            {
                connection.DataEntry.ConnectionTypes.Remove(tempInfo);
            }
        }

        /// <summary>
        /// Returns an empty array when the source has no credentials or no other editable entry
        /// matches. It returns null only when the user cancels the match list.
        /// ExtractAndApplyCredentialEntry aborts on null but continues on empty. Each entry the
        /// user keeps is linked to credentialEntryID and has its own credentials cleared.
        /// </summary>
        protected static Connection[] SearchAndApplyToAllMatchingSession(RefactoringAction action, Connection connection, string credentialEntryID)
        {
            CredentialInfo info = GetCredentials(connection);
            if (info.IsEmpty)
                return new Connection[] { };

            Connection[] arrResult = GetMatchingConnections(connection.ID, info);
            if (arrResult.Length == 0)
                return new Connection[] { };

            Connection[] arrToEdit = Kernel.UIService.ShowRefactoringMatchingEntryList(arrResult);

            if (arrToEdit == null)
                return null;

            foreach (Connection itemToEdit in arrToEdit)
            {
                itemToEdit.CredentialConnectionID = credentialEntryID;
                itemToEdit.CredentialConnectionGroup = string.Empty;

                itemToEdit.ClearCredential();
            }

            return arrToEdit;
        }

        /// <summary>
        /// The MarkAs methods only append to the result lists; they change nothing on the
        /// connections themselves.
        /// </summary>
        protected void MarkAsAdded(Connection connection)
        {
            addedConnectionList.Add(connection);
        }

        protected void MarkAsAdded(Connection[] connections)
        {
            addedConnectionList.AddRange(connections);
        }

        protected void MarkAsDeleted(Connection connection)
        {
            deletedConnectionList.Add(connection);
        }

        protected void MarkAsDeleted(Connection[] connections)
        {
            deletedConnectionList.AddRange(connections);
        }

        protected void MarkAsEdited(Connection connection)
        {
            editedConnectionList.Add(connection);
        }

        protected void MarkAsEdited(Connection[] connections)
        {
            editedConnectionList.AddRange(connections);
        }

        protected void MarkAsToSelect(Connection connection)
        {
            toSelectConnectionList.Add(connection);
        }

        protected void MarkAsToSelect(Connection[] connections)
        {
            toSelectConnectionList.AddRange(connections);
        }

        #region Virtual/Abstract

        public bool Execute(Connection[] connections)
        {
            // Reset runs before DoExecute, so a reused action instance reports only the current
            // run.
            Reset();
            return DoExecute(connections);
        }

        /// <summary>
        /// By default the command is enabled and visible for any state, including null.
        /// </summary>
        public virtual bool IsEnabled(ConnectionControlStates states)
        {
            return true;
        }

        public virtual bool IsVisible(ConnectionControlStates states)
        {
            return true;
        }

        /// <summary>
        /// Empties all four result lists. An override that skips the base call would leave earlier
        /// results in place.
        /// </summary>
        public virtual void Reset()
        {
            addedConnectionList.Clear();
            editedConnectionList.Clear();
            deletedConnectionList.Clear();
            toSelectConnectionList.Clear();
        }

        /// <summary>
        /// Returns true when the run succeeded. The shown subclasses return false on null input or
        /// a canceled dialog, before recording anything.
        /// </summary>
        protected abstract bool DoExecute(Connection[] connections);

        #endregion
    }
}
