/*
 * Resolves a connection's password from Azure Key Vault, either by reading one named secret or by
 * letting the user pick an entry from a vault list. Execute takes the client ID and secret from
 * the user's account settings or from the credential entry, then fills UserName and Password. It
 * returns false on cancel or error. InjectDynamicValue can set a fixed secret name and turn off
 * the list prompt beforehand, which also makes HasPromptForCredentials report false.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using System;
using System.Threading.Tasks;
using CredentialRepositoryDestination = Daldevel.RemoteDesktopManager.CredentialRepositoryDestination;
using CredentialResolveMode = Daldevel.RemoteDesktopManager.CredentialResolveMode;

namespace Core
{
    public class CredentialAzureKeyVaultResolver : CredentialResolver
    {
        /// <summary>
        /// The base is given Mandatory mode, under which Execute may open the account settings
        /// dialog when those settings are missing.
        /// </summary>
        public CredentialAzureKeyVaultResolver(CredentialsConnection credentialsConnection)
            : base(credentialsConnection, CredentialResolveMode.Mandatory)
        {
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            try
            {
                // Cancel mode returns before anything else runs, including the base Execute.
                if (CredentialResolveMode == CredentialResolveMode.Cancel)
                {
                    return false;
                }

                base.Execute(credConnection, owner, destination);

                var cred = credConnection.Credentials;
                string clientSecret = cred.AzureKeyVaultClientSecret;
                string clientId;
                string currentClientSecret;

                if (cred.AzureKeyVaultUseMyAccountSettings)
                {
                    // If either account value is empty, only Mandatory mode lets the user fill
                    // them in, and a dismissed dialog ends with false. Both values are read after
                    // this check so that newly entered ones are used.
                    if (string.IsNullOrEmpty(DataSourceService.UserSettings.AzureKeyVaultClientID) || string.IsNullOrEmpty(DataSourceService.UserSettings.AzureKeyVaultClientSecret))
                    {
                        if (CredentialResolveMode != CredentialResolveMode.Mandatory)
                        {
                            return false;
                        }

                        if (!UIService.ShowAzureKeyVaultMyAccountSettings())
                        {
                            return false;
                        }
                    }
                    clientId = DataSourceService.UserSettings.AzureKeyVaultClientID;
                    currentClientSecret = DataSourceService.UserSettings.AzureKeyVaultClientSecret;
                }
                else
                {
                    // In this branch the first argument later given to the selection dialog is the
                    // entry's vault URL. The account branch keeps the entry's client secret there.
                    clientSecret = cred.AzureKeyVaultURL;
                    clientId = cred.AzureKeyVaultClientID;
                    currentClientSecret = cred.AzureKeyVaultClientSecret;
                }

                UserName = VariableManager.ReplaceVariables(cred.AzureKeyVaultUsername, owner);
                if (cred.AzureKeyVaultAlwaysPromptWithList)
                {
                    // The list path fetches the chosen item by its Id with the client the dialog
                    // returns, so the stored secret name is not used.
                    ISelectAzureKeyVaultResult result = UIService.ShowSelectAzureKeyVaultEntry(clientSecret, clientId, currentClientSecret);
                    if (result.Canceled || result.SelectedItem == null)
                    {
                        return false;
                    }

                    // Result blocks until the async retrieval finishes, and a fault surfaces as an
                    // AggregateException that the general catch handles.
                    var tuple = Task.Run(async () => await AzureKeyVaultManager.RetrieveSecret(result.SelectedItem.Id, result.Client)).Result;
                    string err = tuple.Item2;

                    // RetrieveSecret reports failure through the second tuple item, and any
                    // non-empty text is logged, shown and turned into false.
                    if (!string.IsNullOrEmpty(err))
                    {
                        LogManager.LogError(err);
                        UIService.ShowErrorMessage(err);
                        return false;
                    }

                    var value = tuple.Item1;
                    Password = value.Value;

                    return true;
                }

                string secretName = cred.AzureKeyVaultSecretName;
                var client = AzureKeyVaultManager.InitializeClient(clientId, currentClientSecret);
                var result2 = Task.Run(async () => await AzureKeyVaultManager.RetrieveSecret(secretName, client)).Result;
                string err2 = result2.Item2;

                if (!string.IsNullOrEmpty(err2))
                {
                    LogManager.LogError(err2);
                    UIService.ShowErrorMessage(err2);
                    return false;
                }

                var bundle = result2.Item1;
                // A null secret with no error text counts as a user cancel, and the exception
                // filter lets it reach the caller instead of becoming false.
                if (bundle == null)
                {
                    throw new UserCancelConnectionException();
                }

                Password = bundle.Value;
                return true;
            }
            catch (Exception e) when (!(e is UserCancelConnectionException))
            {
                LogManager.LogDebug(e);
                UIService.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                return false;
            }
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // A dynamic value already names the secret, so no list prompt is needed. Otherwise the
            // always-prompt flag decides.
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
            {
                return false;
            }

            return credentialsConnection.AzureKeyVaultAlwaysPromptWithList;
        }

        public override void InjectDynamicValue(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            var dynValue = CredentialResolver.GetCredentialDynamicValue(owner, destination);

            // A missing owner or credentials, or an empty or whitespace-only value, leaves the
            // entry unchanged. Otherwise Execute later reads this secret directly.
            if (owner != null && credentialConnection != null && !string.IsNullOrEmpty(dynValue))
            {
                if (string.IsNullOrWhiteSpace(dynValue))
                {
                    return;
                }

                credentialConnection.AzureKeyVaultSecretName = dynValue;
                credentialConnection.AzureKeyVaultAlwaysPromptWithList = false;
            }
        }


    }
}
