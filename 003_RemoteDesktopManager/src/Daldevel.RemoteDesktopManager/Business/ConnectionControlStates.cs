using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What is selected in the tree of entries, for the actions to tell whether they are shown and enabled.
    /// </summary>
    public class ConnectionControlStates
    {
        #region Constructors
        public ConnectionControlStates()
        {
        }

        /// <summary>
        /// The states of what the view has selected.
        /// </summary>
        public ConnectionControlStates(IConnectionSource source)
        {
            this.CurrentConnection = source?.CurrentConnection;
            this.CurrentConnections = source?.CurrentConnections ?? new Connection[0];
            this.ConnectionWithGroup = source?.CurrentConnectionWithGroup;
            this.CurrentConnectionsWithGroups = source?.CurrentConnectionsWithGroups ?? new Connection[0];
            this.IsRootSelected = source?.IsConnectionRootSelected ?? false;
            this.IsGroupSelected = source?.IsGroupSelected ?? false;

            Connection connection = this.CurrentConnection;
            Connection[] connections = this.CurrentConnections;

            this.IsSingle = connections.Length == 1;
            this.IsChildSelected = connection?.IsChild ?? false;
            this.IsParentSelected = connection?.HasChildren ?? false;
            this.IsAllChildren = connections.Length > 0 && connections.All(c => c.IsChild);
            this.IsChildable = connection != null && connection.ConnectionType != ConnectionType.Group && !connection.IsChild;
            this.IsContact = IsOfType(connection, ConnectionType.Contact);
            this.IsCredentials = IsOfType(connection, ConnectionType.Credential);
            this.IsDataEntry = IsOfType(connection, ConnectionType.DataEntry);
            this.IsDocument = IsOfType(connection, ConnectionType.Document);
            this.IsPlayList = IsOfType(connection, ConnectionType.PlayList);
            this.IsSessionScriptTools = IsOfType(connection, ConnectionType.Tools) || IsOfType(connection, ConnectionType.ExternalTool);
            this.IsSessionType = connection != null && IsSession(connection);
            this.IsAllSessionType = connections.Length > 0 && connections.All(IsSession);
            this.HasContact = connection?.MetaInformation?.HasContact ?? false;
            this.HasUserName = !string.IsNullOrEmpty(connection?.UserName);
            this.HasNoExistingSessionVPN = connections.All(c => string.IsNullOrEmpty(c.VPN?.ExistingSessionID));
            this.HasEmbeddedDataInAttachment = connection?.EmbeddedDataInfo != null || (connection?.HasOfflineEmbeddedDataInfo ?? false);
            this.HasCrossDepartmentGroup = this.CurrentConnectionsWithGroups.Select(c => c.GroupMain ?? string.Empty).Distinct().Count() > 1;
            this.IsExternalRepository = connection != null && !string.IsNullOrEmpty(connection.RepositoryID) && !string.Equals(connection.RepositoryID, RepositoryService.RepositoryID, StringComparison.OrdinalIgnoreCase);
            this.IsAllowOffline = connections.All(c => c.Security == null || c.Security.AllowOffline != AllowOffline.NotAllowed);
            this.IsTypeAvailable = connection == null || ConnectionTypeService.Find(connection) != null || !IsSession(connection);
            this.CurrentConnectionSupported = connections.All(c => !IsSession(c) || ConnectionTypeService.Find(c) != null);

            this.CanAdd = SecurityService.CanAddInGroup(this.ConnectionWithGroup?.Group).Result;
            this.CanEdit = connection != null && SecurityService.CanEdit(connection).Result;
            this.CanEditRoot = this.IsRootSelected && SecurityService.IsAdministrator;
            this.CanCopyPassword = connection != null && SecurityService.CanViewPassword(connection);
            var credential = connection == null ? null : CredentialTypeService.GetInheritedCredentialConnection(connection) ?? (connection.ConnectionType == ConnectionType.Credential ? connection : null);
            bool resolvedOutside = credential != null && CredentialTypeService.IsResolvedOutside(credential);
            var credentials = connection == null || resolvedOutside ? null : ConnectionService.ExtractCredentials(connection, true, false);
            this.CanCopyUserName = connection != null && (resolvedOutside || !string.IsNullOrEmpty(credentials?.UserName));
            this.CanCopyDomain = connection != null && (resolvedOutside || !string.IsNullOrEmpty(credentials?.Domain));
            this.CanCopyOTP = connection != null && !string.IsNullOrEmpty(connection.OTP?.Key);
            this.CanOpenUrl = connection != null && !string.IsNullOrEmpty(connection.WebBrowserUrl);
            this.CanCloseConnection = connections.Any(ConnectionService.CanCloseConnection);
            this.IsAllowedByPrivateVaultCredentialPolicy = !PrivateConnectionService.IsCurrent || !IsOfType(connection, ConnectionType.Credential) || !(PolicyService.Policy?.DisableMyPersonalCredentials ?? false);

            this.ContainsCheckedOut = connections.Any(c => ConnectionStateService.IsCheckedOut(c, true));
            this.ContainsCheckedOutByOtherUser = connections.Any(c => ConnectionStateService.IsCheckedOutByOtherUser(c, true));
            this.ContainsCurrentUserCheckOut = connections.Any(ConnectionStateService.IsCheckOutFromCurrentUser);
            this.ContainsCheckOutReadyEntry = connections.Any(c => ConnectionStateService.IsConnectionTypeAllowedForCheckOut(c) && !ConnectionStateService.IsCheckedOut(c, true));
            this.CanCheckOut = ConnectionStateService.IsSupported && connections.Length > 0 && connections.All(ConnectionStateService.IsConnectionTypeAllowedForCheckOut) && !this.ContainsCheckedOut;
            this.CanCheckOutChildConnectionManually = ConnectionStateService.IsSupported && this.IsChildSelected && connections.All(c => !ConnectionStateService.IsAutomaticCheckOut(c));
            this.IsRequiredCheckOutFulfilled = connections.All(ConnectionStateService.IsRequiredCheckOutFulfilled);
        }
        #endregion

        #region Properties
        public bool CanAdd { get; set; }

        public bool CanCheckOut { get; set; }

        public bool CanCheckOutChildConnectionManually { get; set; }

        public bool CanCloseConnection { get; set; }

        public bool CanCopyDomain { get; set; }

        public bool CanCopyOTP { get; set; }

        public bool CanCopyPassword { get; set; }

        public bool CanCopyUserName { get; set; }

        public bool CanEdit { get; set; }

        public bool CanEditRoot { get; set; }

        public bool CanOpenUrl { get; set; }

        /// <summary>
        /// The selected entry; the same as CurrentConnection.
        /// </summary>
        public Connection Connection => this.CurrentConnection;

        public Connection ConnectionWithGroup { get; set; }

        public bool ContainsCheckedOut { get; set; }

        public bool ContainsCheckedOutByOtherUser { get; set; }

        public bool ContainsCheckOutReadyEntry { get; set; }

        public bool ContainsCurrentUserCheckOut { get; set; }

        public Connection CurrentConnection { get; set; }

        public Connection[] CurrentConnections { get; set; }

        public Connection[] CurrentConnectionsWithGroups { get; set; } = new Connection[0];

        public bool CurrentConnectionSupported { get; set; }

        public bool HasConnection => this.CurrentConnection != null;

        public bool HasContact { get; set; }

        public bool HasCrossDepartmentGroup { get; set; }

        public bool HasEmbeddedDataInAttachment { get; set; }

        public bool HasNoExistingSessionVPN { get; set; }

        public bool HasUserName { get; set; }

        public bool IsAllChildren { get; set; }

        public bool IsAllowedByPrivateVaultCredentialPolicy { get; set; } = true;

        public bool IsAllowOffline { get; set; }

        public bool IsAllSessionType { get; set; }

        public bool IsChildable { get; set; }

        public bool IsChildSelected { get; set; }

        public bool IsContact { get; set; }

        public bool IsCredentials { get; set; }

        public bool IsDataEntry { get; set; }

        public bool IsDocument { get; set; }

        public bool IsExternalRepository { get; set; }

        public bool IsGroupSelected { get; set; }

        public bool IsParentSelected { get; set; }

        public bool IsPlayList { get; set; }

        public bool IsRequiredCheckOutFulfilled { get; set; } = true;

        public bool IsRootSelected { get; set; }

        public bool IsSessionScriptTools { get; set; }

        public bool IsSessionType { get; set; }

        public bool IsSingle { get; set; }

        public bool IsTypeAvailable { get; set; } = true;

        /// <summary>
        /// The selected entry when only one is selected.
        /// </summary>
        public Connection SingleConnection => this.IsSingle ? this.CurrentConnection : null;

        public bool SupportOpen => this.HasConnection && this.CurrentConnectionSupported && (this.IsAllSessionType || this.IsDocument || this.IsPlayList || this.CanOpenUrl);

        public bool SupportOpenEmbedded => this.SupportOpen && this.IsAllSessionType;

        public bool SupportOpenExternal => this.SupportOpen && this.IsAllSessionType;
        #endregion

        #region Methods
        private static bool IsOfType(Connection connection, ConnectionType connectionType)
        {
            return connection != null && connection.ConnectionType == connectionType;
        }

        private static bool IsSession(Connection connection)
        {
            switch (connection.ConnectionType)
            {
                case ConnectionType.Group:
                case ConnectionType.Credential:
                case ConnectionType.DataEntry:
                case ConnectionType.Document:
                case ConnectionType.Contact:
                case ConnectionType.PlayList:
                case ConnectionType.Tools:
                case ConnectionType.ExternalTool:
                case ConnectionType.Shortcut:
                    return false;
                default:
                    return true;
            }
        }
        #endregion
    }
}
