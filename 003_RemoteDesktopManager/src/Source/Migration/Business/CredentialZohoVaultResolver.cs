/*
 * Resolves a user name and password for a connection from a Zoho Vault account. Execute can prompt
 * for the vault password, then initialises the vault through ZohoVaultService. It takes the entry
 * either from a pick list or by the stored account ID, and every cancel or failure returns false.
 * InjectDynamicValue can replace the stored account ID beforehand and turn off the pick list.
 * HasPromptForCredentials reports false whenever a dynamic value is set, and otherwise follows the
 * two prompt flags.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialZohoVaultResolver : CredentialResolver
    {
        #region Constructors

        public CredentialZohoVaultResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Command) { }
        #endregion
        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            try
            {
                // Checked before base.Execute, so a resolver in mode None does nothing at all.
                if (this.CredentialResolveMode == CredentialResolveMode.None)
                {
                    return false;
                }

                base.Execute(credConnection, owner, destination);

                // Settings are read from the credential entry passed in, not from the
                // credentialsConnection given to the constructor.
                CredentialsConnection conn = credConnection.Credentials;

                string zohoVaultPassword = conn.ZohoVaultPassword;

                PasswordManagerAccess.ZohoVault.Account account = null;

                // The prompted password replaces the stored one for this run only. It goes to
                // InitializeVault and the list dialog but is kept only in this local variable.
                if (conn.ZohoVaultAlwaysPromptForPassword)
                {
                    var zohoLogin = Kernel.UIService.ShowZohoLogin();
                    
                    if (zohoLogin.Cancel)
                    {
                        return false;
                    }

                    zohoVaultPassword = zohoLogin.Password;
                }


                // Both lookups below run only after this call succeeds.
                if (!Kernel.ZohoVaultService.InitializeVault(conn.ZohoVaultUsername, zohoVaultPassword, conn.ZohoVaultPassphrase))
                {
                    return false;
                }
                

                if (conn.ZohoVaultAlwaysPromptWithList)
                {
                    var selectedAccount = Kernel.UIService.ShowSelectZohoVaulEntry(conn.ZohoVaultUsername, zohoVaultPassword, conn.ZohoVaultPassphrase);
                    if (selectedAccount.Canceled)
                    {
                        return false;
                    }

                    account = selectedAccount.Account;
                }
                else
                {
                    // Direct lookup by the stored ID, used when the pick list is off, including
                    // after InjectDynamicValue has supplied the ID.
                    account = Kernel.ZohoVaultService.GetAccount(conn.ZohoVaultAccountID);
                }

                if (account == null)
                {
                    // The log names the entry by ZohoVaultAccountName, while the lookup used
                    // ZohoVaultAccountID.
                    LogManager.LogSilentError("Unable to find account information in Zoho Vault : " + conn.ZohoVaultAccountName);
                    ShowMessage(MsgResources.UnableToLoadZohoVaultEntryHasItBeenDeleted);

                    return false;
                }

                // Only the user name and password are filled here; no domain is set.
                UserName = account.Username;
                Password = account.Password;
                return true;
            }
            catch (System.Exception ex)
            {
                // Any exception from the prompts, the vault service or the lookup ends as a
                // generic message plus a log entry, and false.
                ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return false;
            }
        }

        /// <summary>
        /// A non-empty dynamic value means InjectDynamicValue supplies the account, so no prompt is
        /// reported. Otherwise, either prompt flag on the constructor's connection makes this true.
        /// </summary>
        public override bool HasPromptForCredentials(Connection connection)
        {
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
            {
                return false;
            }

            return credentialsConnection.ZohoVaultAlwaysPromptForPassword || credentialsConnection.ZohoVaultAlwaysPromptWithList;
        }

        /// <summary>
        /// Applies a per-connection dynamic value as the account ID and turns off the pick list, so
        /// Execute goes straight to GetAccount. Nothing changes when the owner, the target
        /// connection or the value is missing.
        /// </summary>
        public override void InjectDynamicValue(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {

            var credDynamicValue = GetCredentialDynamicValue(owner, destination);

            if (owner == null || credentialConnection == null || string.IsNullOrEmpty(credDynamicValue))
            {
                return;
            }

            credentialConnection.ZohoVaultAccountID = credDynamicValue;
            credentialConnection.ZohoVaultAlwaysPromptWithList = false;
        }
    }
}
