using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Resolves the credentials that an entry points to.
    /// </summary>
    public static class CredentialTypeService
    {
        #region Methods
        /// <summary>
        /// The user name, domain, password and one-time password settings of the credential entry <paramref name="connectionId"/>, or null when it can't be found.
        /// </summary>
        /// <summary>
        /// Puts into the entry the credentials of the credential entry it names (found by ID, or in the private vault by the search string), resolved.
        /// </summary>
        public static void PrepareCredentials(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination, string privateVaultSearchString, CredentialResolveMode resolveMode, Connection owner)
        {
            if (connection == null || string.IsNullOrEmpty(credentialConnectionID))
            {
                return;
            }

            var connectionId = credentialConnectionID;
            if (!string.IsNullOrEmpty(privateVaultSearchString) && !string.IsNullOrEmpty(connection.PersonalConnectionID))
            {
                connectionId = connection.PersonalConnectionID;
            }

            var info = GetCredentialResolved(connection, connectionId, destination, resolveMode, owner, null);
            if (info == null)
            {
                return;
            }

            connection.HostUserName = info.UserName;
            connection.HostDomain = info.Domain;
            connection.HostPassword = info.Password;
        }

        public static CredentialInfo GetCredentialResolved(Connection connection, string connectionId, CredentialRepositoryDestination destination, CredentialResolveMode resolveMode, Connection parentConnection, string groupName)
        {
            if (connection == null || string.IsNullOrEmpty(connectionId))
            {
                return null;
            }

            var engine = connection.IsPrivate ? EngineCurrencyManager.PrivateVaultEngine : EngineCurrencyManager.DataSourceEngine;
            var credential = engine?.FindConnection(connectionId);
            if (credential == null)
            {
                return null;
            }

            return GetCredentialResolved(credential, parentConnection ?? connection, destination, resolveMode);
        }

        /// <summary>
        /// The user name, domain, password and one-time password settings that the resolver of <paramref name="credential"/> gives
        /// (a copy is resolved, so that what a resolver changes stays out of the entry), or null when it fails or is cancelled.
        /// A data entry gives its own fields.
        /// </summary>
        public static CredentialInfo GetCredentialResolved(Connection credential, Connection owner, CredentialRepositoryDestination destination, CredentialResolveMode resolveMode)
        {
            var copy = credential.Clone(true);
            CredentialResolver resolver;
            if (copy.ConnectionType == ConnectionType.DataEntry)
            {
                resolver = new DataEntryCredentialResolver(copy.Credentials);
                resolver = resolver.Execute(copy, copy, destination) ? resolver : null;
            }
            else
            {
                resolver = ResolveCredentials(copy, owner, destination, resolveMode, true);
            }

            if (resolver == null)
            {
                return null;
            }

            var info = resolver.ToCredentialInfo();
            var otp = resolver.OTPInfo ?? (string.IsNullOrEmpty(copy.Credentials.OTPKey) ? null : OtpHelper.GetOTPInfo(copy.Credentials));
            if (otp != null)
            {
                info.OTPKey = otp.Key;
                info.OTPTimeStep = otp.TimeStep;
                info.OTPHashAlgorithm = otp.HashAlgorithm.ToString();
                info.OTPCodeSize = otp.CodeSize == OTPCodeSize.EightDigit ? 8 : 6;
                info.OTPAccountName = otp.QRCodeAccountName;
                info.OTPApplicationName = otp.QRCodeApplicationName;
            }

            return info;
        }

        /// <summary>
        /// Whether the kind of the credential entry takes its values from a password manager or another source outside the entry,
        /// so that knowing them means running its resolver.
        /// </summary>
        public static bool IsResolvedOutside(Connection credential)
        {
            switch (credential.Credentials.CredentialType)
            {
                case CredentialResolverConnectionType.None:
                case CredentialResolverConnectionType.Default:
                case CredentialResolverConnectionType.Static:
                case CredentialResolverConnectionType.PrivateKey:
                    return false;
                default:
                    return credential.ConnectionType == ConnectionType.Credential;
            }
        }

        /// <summary>
        /// The resolver of the kind of credential that <paramref name="credentialsConnection"/> holds, or null for a kind that has none.
        /// </summary>
        public static CredentialResolver GetResolver(CredentialsConnection credentialsConnection, CredentialResolveMode resolveMode = CredentialResolveMode.DisplayResultOnFailure)
        {
            if (credentialsConnection == null)
            {
                return null;
            }

            CredentialResolver resolver;
            switch (credentialsConnection.CredentialType)
            {
                case CredentialResolverConnectionType.None:
                case CredentialResolverConnectionType.Default:
                case CredentialResolverConnectionType.Static:
                    resolver = new CredentialStaticResolver(credentialsConnection, resolveMode);
                    break;
                case CredentialResolverConnectionType.PleasantPassword:
                    resolver = new CredentialPleasantPasswordServerResolver(credentialsConnection);
                    break;
                case CredentialResolverConnectionType.PrivateKey:
                    resolver = new CredentialPrivateKeyResolver(credentialsConnection);
                    break;
                case CredentialResolverConnectionType.RSASecurID:
                    resolver = new CredentialRSASecurIDResolver(credentialsConnection);
                    break;
                case CredentialResolverConnectionType.ThycoticSecretServer:
                    resolver = new CredentialSecretServerResolver(credentialsConnection);
                    break;
                case CredentialResolverConnectionType.KeeperSdk:
                    resolver = new CredentialKeeperResolver(credentialsConnection);
                    break;
                case CredentialResolverConnectionType.SolroTiarkAAM:
                    resolver = new CredentialSolroTiarkResolver(credentialsConnection);
                    break;
                case CredentialResolverConnectionType.SOLROTIA:
                    resolver = new CredentialSOLROTIAResolver(credentialsConnection);
                    break;
                case CredentialResolverConnectionType.TeamPass:
                    resolver = new CredentialTeamPassResolver(credentialsConnection);
                    break;
                case CredentialResolverConnectionType.TrueKey:
                    resolver = new CredentialTrueKeyResolver(credentialsConnection);
                    break;
                case CredentialResolverConnectionType.ZohoVault:
                    resolver = new CredentialZohoVaultResolver(credentialsConnection);
                    break;
                case CredentialResolverConnectionType.SecretServerRest:
                    resolver = new CredentialSecretServerResolver(credentialsConnection);
                    break;
                case CredentialResolverConnectionType.AzureKeyVault:
                    resolver = new global::Core.CredentialAzureKeyVaultResolver(credentialsConnection);
                    break;
                case CredentialResolverConnectionType.Dashlane:
                    resolver = new CredentialDashlaneResolver(credentialsConnection);
                    break;
                case CredentialResolverConnectionType.Kaspersky:
                    resolver = new CredentialKasperskyResolver(credentialsConnection);
                    break;
                case CredentialResolverConnectionType.PMPro:
                    resolver = new CredentialPMProResolver(credentialsConnection);
                    break;
                case CredentialResolverConnectionType.PAMCredential:
                    resolver = new CredentialPAMCredentialResolver(credentialsConnection);
                    break;
                case CredentialResolverConnectionType.PersonalCredential:
                    resolver = new CredentialPersonalCredentialResolver(credentialsConnection);
                    break;
                case CredentialResolverConnectionType.WebFormFiller:
                    resolver = new CredentialWebFormFillerResolver(Find(credentialsConnection.CredentialType, credentialsConnection.ConnectionSubType) as WebFormFillerCredentialResolverConnectionTypeDescriptor, WebBrowserApplication.Default, credentialsConnection);
                    break;
                case CredentialResolverConnectionType.DataEntry:
                    resolver = new DataEntryCredentialResolver(credentialsConnection);
                    break;
                case CredentialResolverConnectionType.Inherited:
                    resolver = new CredentialInheritedResolver(credentialsConnection);
                    break;
                case CredentialResolverConnectionType.StickyPassword:
                    resolver = new CredentialStickyPasswordResolver(credentialsConnection);
                    break;
                default:
                    return null;
            }

            return resolver;
        }

        /// <summary>
        /// Resolves the credential entry <paramref name="credential"/> for <paramref name="owner"/>: the resolver after a successful run, or null.
        /// With <paramref name="injectDynamicValue"/>, the dynamic value that the owner gives for <paramref name="destination"/> is applied first.
        /// </summary>
        /// <summary>
        /// Resolves again the credential entries of the data source whose credentials come from an external provider, so that their values are current;
        /// a failure is shown (showErrors) or logged silently.
        /// </summary>
        public static void RefreshExternalCredentials(bool showErrors, bool logToFile)
        {
            var engine = EngineCurrencyManager.DataSourceEngine;
            if (engine == null)
            {
                return;
            }

            foreach (var credential in engine.Connections)
            {
                if (credential.ConnectionType != ConnectionType.Credential || !PrivateKeyManager.IsExternalCredential(credential))
                {
                    continue;
                }

                try
                {
                    ResolveCredentials(credential, null, CredentialRepositoryDestination.Session, showErrors ? CredentialResolveMode.DialogBox : CredentialResolveMode.None, false);
                }
                catch (Exception e)
                {
                    if (showErrors)
                    {
                        UIService.ShowErrorMessage(e.Message);
                    }
                    else
                    {
                        LogManager.LogSilentError(e, logToFile);
                    }
                }
            }
        }

        public static CredentialResolver ResolveCredentials(Connection credential, Connection owner, CredentialRepositoryDestination destination, CredentialResolveMode resolveMode, bool injectDynamicValue)
        {
            var resolver = GetResolver(credential?.Credentials);
            if (resolver == null)
            {
                return null;
            }

            if (resolveMode != CredentialResolveMode.None)
            {
                resolver.CredentialResolveMode = resolveMode;
            }

            if (injectDynamicValue)
            {
                resolver.InjectDynamicValue(credential.Credentials, owner, destination);
            }

            return resolver.Execute(credential, owner, destination) ? resolver : null;
        }
        #endregion

        public static CredentialResolverConnectionTypeDescriptor[] Descriptors => descriptors ?? (descriptors = DescriptorService.CreateAll<CredentialResolverConnectionTypeDescriptor>());

        private static CredentialResolverConnectionTypeDescriptor[] descriptors;

        /// <summary>
        /// Makes the entry use the credential entry given for its credentials.
        /// </summary>
        public static void ApplyCredentialEntry(Connection credentialEntry, Connection connection)
        {
            if (credentialEntry == null || connection == null)
            {
                return;
            }

            connection.CredentialConnectionID = credentialEntry.ID.ToString();
        }

        public static CredentialResolverConnectionTypeDescriptor Find(Connection connection)
        {
            return connection == null ? null : Find(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType);
        }

        public static CredentialResolverConnectionTypeDescriptor Find(CredentialResolverConnectionType credentialType, string subType)
        {
            return DescriptorService.Find(Descriptors, (int)credentialType, subType);
        }

        /// <summary>
        /// The private key types that the SSH settings do not offer: those the editor can't fill, and for an entry of the private vault, the keys of the data source.
        /// </summary>
        public static PrivateKeyType[] GetExcludedPrivateKeyTypes(bool isPrivate)
        {
            var excluded = new List<PrivateKeyType>
            {
                PrivateKeyType.None,
                PrivateKeyType.OpenSSH,
                PrivateKeyType.OpenSSHKeyFile,
                PrivateKeyType.OpenSSHData,
                PrivateKeyType.LocalSearch,
                PrivateKeyType.Connection,
                PrivateKeyType.DatabaseConnection,
                PrivateKeyType.RepositoryConnection,
                PrivateKeyType.SSHAgent,
            };

            if (isPrivate)
            {
                excluded.Add(PrivateKeyType.RdmVaultData);
            }

            return excluded.ToArray();
        }

        /// <summary>
        /// Whether the credential entry resolves its credentials from a value chosen per entry that uses it (a dynamic credential).
        /// </summary>
        public static bool SupportCredentialDynamicValue(string credentialConnectionID, bool isPrivate)
        {
            var engine = isPrivate ? Managers.EngineCurrencyManager.PrivateVaultEngine : Managers.EngineCurrencyManager.DataSourceEngine;
            var credential = string.IsNullOrEmpty(credentialConnectionID) ? null : engine?.FindConnection(credentialConnectionID);

            return credential != null
                && credential.ConnectionType == ConnectionType.Credential
                && credential.Credentials.CredentialType == CredentialResolverConnectionType.PedmRdmDynamic;
        }

        /// <summary>
        /// Lets the user pick the entry whose credentials the dynamic credential gives to the owner: its ID is the value, its name the description.
        /// </summary>
        public static CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection owner, Connection credential, string value, string description)
        {
            if (credential == null || !SupportCredentialDynamicValue(credential.ID.ToString(), credential.IsPrivate))
            {
                return new CredentialDynamicParameterBrowseResult(false, value, description);
            }

            Connection selected = UIService.SelectCredential(groupName: owner?.Group, hideUseMyPersonalCredentials: true);

            return selected == null
                ? new CredentialDynamicParameterBrowseResult(false, value, description)
                : new CredentialDynamicParameterBrowseResult(true, selected.ID.ToString(), selected.Name);
        }

        /// <summary>
        /// Whether the credential entry can hold a private key that SSH sessions use.
        /// </summary>
        public static bool SupportPrivateKey(Connection connection)
        {
            return connection != null
                && connection.ConnectionType == ConnectionType.Credential
                && (connection.Credentials.CredentialType == CredentialResolverConnectionType.PrivateKey || connection.Credentials.CredentialType == CredentialResolverConnectionType.Static);
        }

        /// <summary>
        /// The credential entry that the entry takes its credentials from, found in the engine that holds the entry.
        /// </summary>
        public static Connection GetInheritedCredentialConnection(Connection connection)
        {
            if (connection == null || string.IsNullOrEmpty(connection.CredentialConnectionID) || !Guid.TryParse(connection.CredentialConnectionID, out Guid id))
            {
                return null;
            }

            var engine = connection.IsPrivate ? Managers.EngineCurrencyManager.PrivateVaultEngine : Managers.EngineCurrencyManager.DataSourceEngine;
            var credential = engine?.FindConnection(id);
            return credential != null && credential.ConnectionType == ConnectionType.Credential ? credential : null;
        }
    }
}
