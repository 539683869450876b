/*
 * Static helpers that log in to a SolroTiark dashboard and turn a dashboard entry plus a chosen
 * account into an opened RDP session. Each of the three connect methods runs in the same order. It
 * rejects null inputs, then prompts for options through GetConnectionOptions, then asks for a host
 * through SelectHost, and finally hands a connection to ConnectionManager.OpenConnection in
 * AddToActive mode. ConnectPVWA builds that connection from RDP file content returned by
 * SolroTiarkManager.PSMConnect, ConnectToHost points a new connection at the chosen host, and
 * ConnectUsingPSM points it at the PSM server with the host carried in an alternate shell. Login
 * picks a credential source by authentication mode; most failures inside a source come back as a
 * (null, null) pair, which makes Login return null.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using System.Windows.Forms;
using System.Linq;
using Daldevel.Utils;
using Daldevel.TypeRegister.Business;
using Daldevel.RemoteDesktopManager.Dialogs.SolroTiark;
using Daldevel.RemoteDesktopManager.Services;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SolroTiarkDashboardManager
    {          
        #region Static Methods
        /// <summary>
        /// Opens a session whose settings come from the server rather than being built locally. The
        /// chosen host and option values go through PSMConnect, and the returned RDP file content
        /// is parsed into a connection. Unlike the other two connect methods, this one passes the
        /// account's RemoteMachines list and restriction flag to the host dialog.
        /// </summary>
        public static void ConnectPVWA(Connection connection, SolroTiarkAccountV10 account, string token, string connectionComponent)
        {
            // A null argument returns without showing any message.
            if (connection == null || account == null || token == null)
            {
                return;
            }

            SolroTiarkConnectionOptions option;
            // GetConnectionOptions throws UserCancelConnectionException when the prompt is
            // dismissed, and that ends the call silently. Any other exception is only written to
            // the debug log, so the user sees nothing in either case.
            try
            {
                option = GetConnectionOptions(connection.SolroTiarkDashboard);
            }
            catch (Exception e)
            {
                if (e is UserCancelConnectionException)
                {
                    return;
                }

                LogManager.LogDebug(e.Message);
                return;
            }
            
            // SelectHost returns null after a cancel or after it has already shown its own error,
            // so returning quietly here avoids a second message.
            var selectedHost = SelectHost(account.RemoteMachines, account.AccessRestrictedToRemoteMachines);
            if (selectedHost == null)
            {
                return;
            }

            // option is null when the dashboard asks for neither ticket nor reason, so each field
            // falls back to an empty string or 0.
            var cyberParams = new SolroTiarkPSMConnectParameters
            {
                Reason = option?.Reason ?? string.Empty,
                TicketingSystem = option?.TicketingSystem ?? string.Empty,
                TicketID = option?.TicketNumber ?? 0,
                ConnectionComponent = connectionComponent,
                ConnectionParams = new SolroTiarkPSMConnectParameters.ConnectionParameters()
                {
                    // Required for RDS purposes
                    PSMRemoteMachine = new SolroTiarkPSMConnectParameters.PSMRemoteMachine()
                    {
                        Value = selectedHost,
                        ShouldSave = false
                    },
                    // Required for RDS purposes
                    LogonDomain = new SolroTiarkPSMConnectParameters.LogonDomain()
                    {
                        Value = selectedHost,
                        ShouldSave = false
                    }                    
                }
            };

            // A null or empty response means no session content came back, and nothing is opened.
            var openRDPFileContent = SolroTiarkManager.PSMConnect(connection.SolroTiarkDashboard.Host, connection.SolroTiarkDashboard.GetResolvedVirtualDirectory(), token, account.ID, cyberParams);
            if (string.IsNullOrEmpty(openRDPFileContent))
            {
                return;
            }

            var rdpConnection = ImportExportManager.BuildRDPConnection(openRDPFileContent);
            // The parsed connection is named after its own host; content pointing at web01 yields
            // an entry named web01.
            rdpConnection.Name = rdpConnection.Host;
            // The dashboard entry is passed as the log connection override, and the message names
            // the account user rather than anything stored in the generated connection.
            ConnectionManager.OpenConnection(rdpConnection, new OpenConnectionParameter(OpenConnectionMode.AddToActive)
            {
                LogConnectionOverride = connection,
                LogMessageOverride = $"Direct (PVWA) RDP connection to host : {rdpConnection.Host} with user : {account.Username}"
            });
        }
        
        /// <summary>
        /// Builds a configured RDP connection straight to the chosen host. It signs in with the
        /// account's user name and domain and a password fetched from the server with the option
        /// values gathered first. SelectHost is called without arguments, so the dialog gets no
        /// machine list or restriction flag from the account.
        /// </summary>
        public static void ConnectToHost(Connection connection, SolroTiarkAccountV10 account, string token)
        {
            if (connection == null || account == null || token == null)
            {
                return;
            }

            SolroTiarkConnectionOptions option;
            try
            {
                option = GetConnectionOptions(connection.SolroTiarkDashboard);
            }
            catch (Exception e)
            {
                if (e is UserCancelConnectionException)
                {
                    return;
                }

                LogManager.LogDebug(e.Message);
                return;
            }

            var selectedHost = SelectHost();
            if (selectedHost == null)
            {
                return;
            }

            var newConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);
            newConnection.Name = selectedHost;
            newConnection.SetHost(selectedHost);
            newConnection.SetUserName(account.Username);
            newConnection.SetDomain(account.Domain);
            // The password request carries the reason and option values from the prompt, or their
            // empty and 0 defaults, and passes an empty string as its last argument.
            newConnection.SetPassword(SolroTiarkManager.GetAccountPassword(connection.SolroTiarkDashboard.Host, connection.SolroTiarkDashboard.GetResolvedVirtualDirectory(), token, account.ID, option?.Reason ?? string.Empty, option?.TicketingSystem ?? string.Empty, option?.TicketNumber ?? 0, string.Empty));

            ConnectionManager.OpenConnection(newConnection, new OpenConnectionParameter(OpenConnectionMode.AddToActive)
            {
                LogConnectionOverride = connection,
                LogMessageOverride = $"RDP connection to host : {newConnection.Host} with user : {account.Username}"
            });
        }
        
        /// <summary>
        /// Connects to the PSM server configured on the dashboard, not to the target host; the
        /// target reaches that server only through AlternateShell. The options prompt runs before
        /// the PSM server check, so a user may fill it in and then see the missing-server error.
        /// </summary>
        public static void ConnectUsingPSM(Connection connection, SolroTiarkAccountV10 account, string token, string connectionComponent)
        {
            if (connection == null || account == null || token == null)
            {
                return;
            }

            SolroTiarkConnectionOptions option;
            try
            {
                option = GetConnectionOptions(connection.SolroTiarkDashboard);
            }
            catch (Exception e)
            {
                if (e is UserCancelConnectionException)
                {
                    return;
                }

                LogManager.LogDebug(e.Message);
                return;
            }

            // The PSM server entry is found in the data source engine by the ID stored on the
            // dashboard. Without it there is nothing to connect to.
            var psmServerRDPConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.SolroTiarkDashboard.PSMServerConnectionID);
            if (psmServerRDPConnection == null)
            {
                UIManager.ShowErrorMessage(MsgResources.YouDontHaveAPSMServerConfiguredInThisEntry);
                return;
            }

            var selectedHost = SelectHost();
            if (selectedHost == null)
            {
                return;
            }

            Connection newConnection;
            
            // An empty TemplateID falls back to a plain configured RDP connection. Otherwise the
            // template supplies the base settings, and a template that cannot be created is
            // reported and ends the call.
            if (string.IsNullOrEmpty(psmServerRDPConnection.SolroTiarkPSM.TemplateID))
            {
                newConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured);                               
            }
            else
            {
                newConnection = TemplateManager.CreateFromTemplate(psmServerRDPConnection.SolroTiarkPSM.TemplateID);

                if (newConnection == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToFindTheTemplatePleaseCheckYourSettings);
                    return;
                }
            }
            // Name is overwritten with the PSM server entry's SolroTiarkServer value, even when
            // the connection came from a template.
            newConnection.Name = psmServerRDPConnection.SolroTiarkPSM.SolroTiarkServer;
            newConnection.SetHost(psmServerRDPConnection.SolroTiarkPSM.SolroTiarkServer);
            newConnection.SetUserName(account.Username);
            newConnection.SetDomain(account.Domain);
            newConnection.SetPassword(SolroTiarkManager.GetAccountPassword(connection.SolroTiarkDashboard.Host, connection.SolroTiarkDashboard.GetResolvedVirtualDirectory(), token, account.ID, option?.Reason ?? string.Empty, option?.TicketingSystem ?? string.Empty, option?.TicketNumber ?? 0, string.Empty));
            // User svc1, host web01 and component PSM-RDP give the shell string psm /u svc1 /a
            // web01 /c PSM-RDP.
            newConnection.AlternateShell = $"psm /u {account.Username} /a {selectedHost} /c {connectionComponent}";


            ConnectionManager.OpenConnection(newConnection, new OpenConnectionParameter(OpenConnectionMode.AddToActive)
            {
                LogConnectionOverride = connection,
                LogMessageOverride = $"RDP connection to host : {newConnection.Host} with alternate shell : {selectedHost} and user : {account.Username}"
            });
        }

        /// <summary>
        /// Only v10 is recognised. Any other stored version, and a null connection, map to Unknown,
        /// and that value is what Login sends to the server.
        /// </summary>
        public static SolroTiarkApiVersion GetAPIVersion(SolroTiarkDashboardConnection connection)
        {
            if (connection == null)
            {
                return SolroTiarkApiVersion.Unknown;
            }

            return connection.Version == SolroTiarkApiVersion.v10 ? SolroTiarkApiVersion.v10 : SolroTiarkApiVersion.Unknown;
        }

        /// <summary>
        /// Resolves a user name and password from the source chosen by DashboardAuthenticationMode
        /// and returns the string from SolroTiarkManager.Login. It returns null for a null
        /// connection or when either credential part is null, and those paths have already shown
        /// any message. An empty server result throws a general Exception, and the user-vault path
        /// can let UserCancelConnectionException through, so callers must handle null and
        /// exceptions alike.
        /// </summary>
        public static string Login(SolroTiarkDashboardConnection connection)
        {
            if (connection == null)
            {
                return null;
            }
            
            string userName;
            string password;
            switch (connection.DashboardAuthenticationMode)
            {
                case SolroTiarkDashboardAuthenticationMode.MyAccountSettings:
                {
                    (userName, password) = GetMyAccountSettingsCredentialsPVWA();
                    break;
                }
                case SolroTiarkDashboardAuthenticationMode.UseAAM:
                {
                    (userName, password) = GetCredentialsLinkedAAM(connection.SolroTiarkAAMConnectionID);
                    break;
                }
                case SolroTiarkDashboardAuthenticationMode.UseAAMUserVault:
                {
                    (userName, password) = GetAAMUserVaultCredential(connection.AAMUserVaultSearchString);
                    break;
                }
                // Any mode not listed above uses the entry's Username and the password from
                // GetPasswordCustom.
                default:
                {
                    userName = connection.Username;
                    password = GetPasswordCustom(connection);
                    break;
                }
            }

            if (userName == null || password == null)
            {
                return null;
            }

            var result = SolroTiarkManager.Login(connection.Host, connection.GetResolvedVirtualDirectory(), GetAPIVersion(connection), connection.AuthenticationMode, userName, password);
            if (string.IsNullOrEmpty(result))
            {
                throw new Exception(MsgResources.AnErrorOccuredTryingToConnectToSolroTiark);
            }

            return result;
        }

        /// <summary>
        /// Looks up a private credential entry by the name in searchString and resolves it through
        /// its credential resolver. When no usable ID comes back, the user can decline, which
        /// throws UserCancelConnectionException out through Login, or can pick another entry from a
        /// list. Closing that list without a choice returns (null, null).
        /// </summary>
        private static (string, string) GetAAMUserVaultCredential(string searchString)
        {
            Connection privateUserCredential = null;

            var connectionID = PrivateConnectionManager.FindConnectionIDByName(searchString, ConnectionType.CredentialEntry, CredentialResolverConnectionType.ThycoticSecretServer)?.GetConnectionID(true);
            // A null or blank ID, or one equal to Guid.Empty, counts as not found.
            if (string.IsNullOrWhiteSpace(connectionID) || connectionID == Guid.Empty.ToString())
            {
                if (UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.UnableToFindThePrivateVaultCredentialXDoYouWantToSelectAnotherCredential, searchString)) != DialogResult.Yes)
                {
                    throw new UserCancelConnectionException();
                }

                // Only private entries that are credential entries of the same credential type the
                // name lookup used are offered.
                var credentials = PrivateConnectionManager.Connections.Where(x => x.ConnectionType == ConnectionType.CredentialEntry && x.Credentials.CredentialType == CredentialResolverConnectionType.ThycoticSecretServer).ToArray();

                var connection = UIService.ShowSelectCredentialsFromList(credentials, string.Empty, false, false);
                if (connection == null)
                {
                    return (null, null);
                }

                privateUserCredential = connection;
            }
            else
            {
                // The found ID is looked up in the data source engine, and a miss there is caught
                // by the null check below.
                privateUserCredential = EngineCurrencyManager.DataSourceEngine.FindConnection(connectionID);
            }
            
            if (privateUserCredential == null)
            {
                UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialWasNotFound);
                return (null, null);
            }

            var credentialResolver = CredentialTypeManager.GetResolver(privateUserCredential.Credentials);
            if (credentialResolver == null)
            {
                return (null, null);
            }

            // Execute returning false means the resolver produced nothing, so UserName and
            // Password are read only after it succeeds.
            if (!credentialResolver.Execute(privateUserCredential))
            {
                return (null, null);
            }
            return (credentialResolver.UserName, credentialResolver.Password);
        }

        /// <summary>
        /// Returns null, not an empty options object, when the dashboard asks for neither ticket
        /// nor reason, which is why every caller reads option through ?. with defaults. Cancelling
        /// the prompt throws instead of returning, so each caller catches
        /// UserCancelConnectionException.
        /// </summary>
        private static SolroTiarkConnectionOptions GetConnectionOptions(SolroTiarkDashboardConnection connection)
        {
            if (connection == null || (!connection.AskForTicket && !connection.AskForReason))
            {
                return null;
            }

            var info = UIService.ShowSolroTiarkAskOptions(connection.AskForTicket, connection.TicketingSystem, connection.AskForReason);

            if (info.Canceled)
            {
                throw new UserCancelConnectionException();
            }
            
            return new SolroTiarkConnectionOptions(info.TicketNumber, info.TicketingSystem, info.Reason);
        }
        
        /// <summary>
        /// Uses the AAM entry linked by ID on the dashboard; an empty ID and a missing entry show
        /// the same not-found message.
        /// </summary>
        private static (string, string) GetCredentialsLinkedAAM(string solroTiarkAAMConnectionID)
        {
            if (string.IsNullOrEmpty(solroTiarkAAMConnectionID))
            {
                UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialWasNotFound);
                return (null, null);
            }

            var aamConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(solroTiarkAAMConnectionID);
            if (aamConnection == null)
            {
                UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialWasNotFound);
                return (null, null);
            }

            var credentialResolver = CredentialTypeManager.GetResolver(aamConnection.Credentials);
            if (credentialResolver == null)
            {
                return (null, null);
            }

            if (!credentialResolver.Execute(aamConnection))
            {
                return (null, null);
            }
            return (credentialResolver.UserName, credentialResolver.Password);
        }

        /// <summary>
        /// Reads the user's stored dashboard credentials from user settings, opening the settings
        /// dialog first when no user name is stored. When appending is turned on, the linked
        /// credential's password is added to the end of the stored one, so stored abc plus resolved
        /// 123456 sends abc123456.
        /// </summary>
        private static (string, string) GetMyAccountSettingsCredentialsPVWA()
        {
            if (PolicyManager.Policy.DisableMyAccountSettings)
            {
                UIManager.ShowErrorMessage(MsgResources.TheMyAccountSettingsAreDisabled);
                return (null, null);
            }

            if (string.IsNullOrEmpty(DataSourceService.UserSettings.SolroTiarkUsername))
            {
                if (!UIService.ShowSolroTiarkMyAccountSettings())
                {
                    return (null, null);
                }
            }
            
            // The settings are read only after the dialog, so values entered there are the ones
            // used.
            var userName = DataSourceService.UserSettings.SolroTiarkUsername;
            var password = DataSourceService.UserSettings.SolroTiarkPassword;
            // Appending needs both the flag and a non-empty credential ID; otherwise the stored
            // password is returned unchanged.
            if (!DataSourceService.UserSettings.SolroTiarkAppendRSASecurIDCodeToPassword || string.IsNullOrEmpty(DataSourceService.UserSettings.SolroTiarkRSASecurIDConnectionID))
            {
                return (userName, password);
            }

            var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(DataSourceService.UserSettings.SolroTiarkRSASecurIDConnectionID);
            if (connection == null)
            {
                UIManager.ShowErrorMessage(MsgResources.TheRSASecurIDCredentialWasNotFound);
                return (null, null);
            }

            var credentialResolver = CredentialTypeManager.GetResolver(connection.Credentials);
            if (credentialResolver == null)
            {
                return (null, null);
            }

            if (!credentialResolver.Execute(connection))
            {
                return (null, null);
            }
            password += credentialResolver.Password;
            return (userName, password);
        }

        /// <summary>
        /// Applies the same appending rule as the user-settings path, but to values stored on the
        /// dashboard entry itself. A missing linked credential, or a resolver that fails, returns
        /// null, and that makes Login return null.
        /// </summary>
        private static string GetPasswordCustom(SolroTiarkDashboardConnection connection)
        {
            var ret = connection.Password;
            if (!connection.SolroTiarkAppendRSASecurIDCodeToPassword || string.IsNullOrEmpty(connection.SolroTiarkRSASecurIDConnectionID))
            {
                return ret;
            }

            var rsaConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.SolroTiarkRSASecurIDConnectionID);
            if (rsaConnection == null)
            {
                UIManager.ShowErrorMessage(MsgResources.TheRSASecurIDCredentialIsRequired);
                return null;
            }

            var credentialResolver = CredentialTypeManager.GetResolver(rsaConnection.Credentials);
            if (credentialResolver == null)
            {
                return null;
            }

            if (!credentialResolver.Execute(rsaConnection))
            {
                return null;
            }

            ret += credentialResolver.Password;
            return ret;
        }

        /// <summary>
        /// Builds host candidates from the private vault engine when PrivateConnectionManager is
        /// current, otherwise from the data source engine. It drops the four excluded types and any
        /// entry with no host name that ExtractHostName can read. It returns null when no
        /// candidates exist, when the dialog is cancelled, or when no host was chosen, and it shows
        /// an error in the first and last cases.
        /// </summary>
        private static string SelectHost(string[] remoteMachines = null, bool accessRestrictedToRemoteMachines = false)
        {
            var connections = (PrivateConnectionManager.IsCurrent ? EngineCurrencyManager.PrivateVaultEngine.Connections : EngineCurrencyManager.DataSourceEngine.Connections).Where(connection => connection.ConnectionType != ConnectionType.SolroTiarkVaultPSMConfiguration 
                                                                                                                                                                            && connection.ConnectionType != ConnectionType.CredentialEntry 
                                                                                                                                                                            && connection.ConnectionType != ConnectionType.SolroTiarkConfiguration 
                                                                                                                                                                            && connection.ConnectionType != ConnectionType.SolroTiarkDashboard).Where(connection => !string.IsNullOrEmpty(ConnectionManager.ExtractHostName(connection, false))).ToArray();

            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                UIManager.ShowErrorMessage(MsgResources.NoHostsWereFound);
                return null;
            }

            var selectHostResult = UIService.ShowSolroTiarkSelectHost(connections, remoteMachines, accessRestrictedToRemoteMachines);

            if (selectHostResult.Canceled)
            {
                return null;
            }

            // A dialog closed without cancelling but with no selected host is still treated as a
            // failure.
            if (selectHostResult.SelectedHost != null)
            {
                return selectHostResult.SelectedHost;
            }

            UIManager.ShowErrorMessage(MsgResources.NoHostsWereFound);
            return null;
        }
        #endregion
    }
}
