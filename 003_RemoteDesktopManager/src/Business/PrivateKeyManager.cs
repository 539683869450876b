/*
 * Finds, resolves and applies SSH private keys for connection entries. A private key can live on a
 * separate credential entry that a connection points to through PrivateKeyConnectionID.
 * ResolvePrivateKey follows that link, possibly through several entries, until it reaches one
 * without a link and reads its key. ApplyPrivateKey then writes the key onto the connection itself
 * and clears the link. The remaining methods decide which entries may carry a key and pass two
 * calls on to CredentialTypeService.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Tasks;
using Daldevel.Utils;
using System;
using System.Linq;
using System.Windows.Forms;
using Daldevel.Cloud.ApiWrapper.ApiWrapper;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PrivateKeyManager
    {
        public static Connection FindPrivateKeyInUserVault(string privateKeyName)
        {
            Connection result = null;

            // Looks the key up by name among the user's private vault credentials, limited to the
            // PrivateKey credential type; a failed lookup gives a null id and ends the method with
            // null.
            string id = PrivateConnectionManager.FindConnectionIDByName(privateKeyName, ConnectionType.Credential, CredentialResolverConnectionType.PrivateKey)?.GetConnectionID(true);

            if (string.IsNullOrWhiteSpace(id))
                return null;

            // An all-zero Guid id means the name matched no usable key, so the user is asked
            // whether to pick another one instead.
            if (id == Guid.Empty.ToString())
            {
                if (UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.UnableToFindThePrivateKeyXDoYouWantToSelectAnotherPrivateKey, privateKeyName)) == DialogResult.Yes)
                {
                    // Only static credential entries that hold some private key type are offered,
                    // and SelectCredential is limited to shared vault entries without dynamic
                    // credential features.
                    Connection[] private_keys = PrivateConnectionManager.Connections.Where(x => 
                        x.ConnectionType == ConnectionType.Credential 
                        && x.Credentials.CredentialType == CredentialResolverConnectionType.Static 
                        && x.Credentials.PrivateKeyType != DataPrivateKeyType.None).ToArray();

                    result = UIService.SelectCredential(null, private_keys, withCredential: false, sharedCybervaultOnly: true, enableDynamicCredentialFeatures: false);
                }
            }
            else
            {
                // A real id is read from the current data source engine rather than from the
                // private vault list.
                result = EngineCurrencyManager.DataSourceEngine.FindConnection(id);
            }

            return result;
        }

        public static void ApplyPrivateKey(Connection connection)
        {
            if (connection is null)
                return;

            if (string.IsNullOrEmpty(connection.PrivateKeyConnectionID))
                return;

            // The key is resolved before the link is cleared, because ResolvePrivateKey needs
            // PrivateKeyConnectionID to find the linked entry.
            var key = ResolvePrivateKey(connection);

            ConnectionTypeManager.SetPrivateKey(connection, key);

            // Clearing the link makes a second call return early at the empty-id check, and later
            // ResolvePrivateKey calls read the key straight from the connection.
            connection.PrivateKeyConnectionID = string.Empty;
        }

        /// <summary>
        /// This function is used to disable the option to choose a SSH Key when the selected credentials are external.
        /// As External creds can have different keys, A SSH Key selection would not have an impact and could lead to issues since we cannot read the SSH Key from external credentials
        /// </summary>
        public static bool IsExternalCredential(Connection connection)
        {
            if (connection is null)
                return false;

            // && binds tighter than ||, so this is true for a credential entry that is either
            // ExternalPlatform or PedmRdmDynamic in Password mode, or KeeperSdk with any key type
            // other than DomainHost.
            return connection.ConnectionType == ConnectionType.Credential
                && ((connection.Credentials.CredentialType == CredentialResolverConnectionType.ExternalPlatform
                || connection.Credentials.CredentialType == CredentialResolverConnectionType.PedmRdmDynamic)
                && connection.Credentials.SecretServerCredentialMode == SecretServerCredentialMode.Password
                || (connection.Credentials.CredentialType == CredentialResolverConnectionType.KeeperSdk
                && connection.Credentials.KeeperPrivateKeyType != KeeperPrivateKeyType.DomainHost));
        }

        public static DataPrivateKey ResolvePrivateKey(Connection connection)
        {
            if (connection is null)
                return null;

            // With no link, the key comes from the connection itself, which also ends the
            // recursion below.
            if (string.IsNullOrEmpty(connection.PrivateKeyConnectionID))
                return ConnectionTypeManager.GetPrivateKey(connection);

            // The override is applied to a Copy() of the linked entry instead of the instance the
            // engine returns.
            var privateKeyConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.PrivateKeyConnectionID).Copy();

            ConnectionOverrideManager.ApplyOverride(privateKeyConnection, OverrideMode.CopyPaste, true);

            // Recurses so that a chain A -> B -> C ends at C, the first entry with an empty
            // PrivateKeyConnectionID, whose own key is returned.
            return ResolvePrivateKey(privateKeyConnection);
        }

        public static DataPrivateKey ResolvePrivateKey(Connection connection, string privateKeyConnectionId)
        {
            if (connection is null)
                return null;

            if (string.IsNullOrEmpty(privateKeyConnectionId))
                return ConnectionTypeManager.GetPrivateKey(connection);

            // Uses the given id in place of the connection's own link; if the lookup gives null,
            // the other overload returns null.
            return ResolvePrivateKey(EngineCurrencyManager.DataSourceEngine.FindConnection(privateKeyConnectionId));
        }

        public static PrivateKeyType[] GetExludedKeyTypes(bool isPrivate) => CredentialTypeService.GetExcludedPrivateKeyTypes(isPrivate);

        public static void RefreshExternalCredentials(bool showErrors, bool logToFile) => CredentialTypeService.RefreshExternalCredentials(showErrors, logToFile);

        public static bool SupportPrivateKey(Connection connection)
        {
            if (connection is null)
                return false;

            var descriptor = ConnectionTypeManager.Find(connection);
            if (descriptor is null)
                return false;

            // Entry types whose descriptor supports private keys qualify first; static credential
            // entries also qualify even when their descriptor does not.
            if (descriptor.SupportPrivateKey)
                return true;

            if (connection.ConnectionType == ConnectionType.Credential
                && connection.Credentials.CredentialType == CredentialResolverConnectionType.Static)
                return true;

            return false;
        }
    }
}
