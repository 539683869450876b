/*
 * Resolves a username and password for a connection from a Kaspersky password manager vault.
 * Execute first picks the login email, password and master password, either from the user's My
 * Account settings or from the entry's own Kaspersky fields with optional prompts. It then
 * initializes KasperskyManager with them and reads one credential, either chosen in a list dialog
 * or looked up by stored account and credential IDs. InjectDynamicValue can fill those IDs from an
 * "account|credential" dynamic value and turn off the list dialog, and HasPromptForCredentials
 * reflects that.
 */
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialKasperskyResolver : CredentialResolver
    {
        /// <summary>
        /// The resolver starts in Enabled mode, which is the mode the prompting branches of Execute
        /// check for before showing a dialog.
        /// </summary>
        public CredentialKasperskyResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Enabled)
        {
        }

        /// <summary>
        /// Returns true with UserName and Password set on success, and false when the mode forbids
        /// a needed prompt or no credential is found. It throws UserCancelConnectionException when
        /// the user cancels or the vault cannot be initialized; every other exception is logged,
        /// reported and turned into false.
        /// </summary>
        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            try
            {
                if (this.CredentialResolveMode == CredentialResolveMode.Disabled)
                {
                    return false;
                }

                var credentials = credConnection.Credentials;
                var email = "";
                var password = "";
                var masterPassword = "";

                // My Account settings are used only when the entry asks for them and policy does
                // not disable them; otherwise the entry's own Kaspersky fields apply.
                if (credentials.KasperskyUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
                {
                    // An empty stored email opens the settings dialog, but in a non-Enabled mode
                    // that prompt is not allowed and the method returns false instead; closing the
                    // dialog without saving cancels the connection.
                    if (string.IsNullOrEmpty(DataSourceService.UserSettings.KasperskyEmail))
                    {
                        if (this.CredentialResolveMode != CredentialResolveMode.Enabled)
                        {
                            return false;
                        }

                        if (!UIService.ShowKasperskyMyAccountSettings())
                        {
                            throw new UserCancelConnectionException();
                        }
                    }

                    email = DataSourceService.UserSettings.KasperskyEmail;
                    password = DataSourceService.UserSettings.KasperskyPassword;
                    masterPassword = DataSourceService.UserSettings.KasperskyMasterPassword;

                }
                else
                {
                    email = credentials.KasperskyEmail;
                    password = credentials.KasperskyPassword;
                    masterPassword = credentials.KasperskyMasterPassword;

                    // The prompted password replaces the stored one, and an empty reply counts as
                    // a cancel.
                    if (credentials.KasperskyAlwaysPromptForPassword)
                    {
                        if (this.CredentialResolveMode != CredentialResolveMode.Enabled)
                        {
                            return false;
                        }

                        password = UIService.ShowLoginPassword(BusinessResources.CredentialResolverConnectionType_KasperskyPasswordManager, ImageResources.CredentialKasperskyLarge);
                        if (string.IsNullOrEmpty(password))
                        {
                            throw new UserCancelConnectionException();
                        }
                    }

                    if (credentials.KasperskyAlwaysPromptForMasterPassword)
                    {
                        masterPassword = UIService.ShowLoginPassword(BusinessResources.CredentialResolverConnectionType_KasperskyPasswordManager, ImageResources.CredentialKasperskyLarge, UIResources.lblMasterPassword);
                        if (string.IsNullOrEmpty(masterPassword))
                        {
                            throw new UserCancelConnectionException();
                        }
                    }
                }

                // A failed initialization is shown to the user and then raised as a cancel, which
                // the catch filter below lets through to the caller.
                if (!KasperskyManager.Initialize(email, password, masterPassword))
                {
                    UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToRetrieveXCredentials, BusinessResources.CredentialResolverConnectionType_KasperskyPasswordManager));
                    throw new UserCancelConnectionException();
                }

                // With the list option the user picks the entry: an explicit cancel aborts the
                // connection, while a dialog that returns without a selection gives false.
                if (credentials.KasperskyAlwaysPromptWithList)
                {
                    if (this.CredentialResolveMode != CredentialResolveMode.Enabled)
                    {
                        return false;
                    }

                    var result = UIService.ShowSelectKasperskyPasswordManagerEntry();
                    if (result.Canceled)
                    {
                        throw new UserCancelConnectionException();
                    }

                    var selectCredentials = result.SelectedCredentials;
                    if (selectCredentials == null)
                    {
                        return false;
                    }

                    this.UserName = selectCredentials.Username;
                    this.Password = selectCredentials.Password;

                    return true;

                }
                else
                {
                    // Without the list, the account and credential IDs saved on the entry, or
                    // injected from the dynamic value, identify the record directly; null means it
                    // was not found.
                    var returnedCredentials = KasperskyManager.GetCredential(credentials.KasperskyAccountID, credentials.KasperskyCredentialID);
                    if (returnedCredentials == null)
                    {
                        return false;
                    }

                    this.UserName = returnedCredentials.Username;
                    this.Password = returnedCredentials.Password;

                    return true;
                }

            }
            catch (Exception ex) when (!(ex is UserCancelConnectionException))
            {
                // The catch filter lets UserCancelConnectionException propagate to the caller; any
                // other failure is logged at debug level and shown as a generic error.
                LogManager.LogDebug(ex, false, true);
                UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                return false;
            }
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // A non-empty dynamic value supplies the IDs, so no prompt is reported; otherwise any
            // of the three always-prompt flags on the resolver's stored credentials means a
            // prompt.
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
            {
                return false;
            }

            return credentialsConnection.KasperskyAlwaysPromptForPassword || credentialsConnection.KasperskyAlwaysPromptForMasterPassword || credentialsConnection.KasperskyAlwaysPromptWithList;
        }

        public override void InjectDynamicValue(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            string credentialDynamicValue = CredentialResolver.GetCredentialDynamicValue(owner, destination);

            if (owner == null || credentialConnection == null || string.IsNullOrEmpty(credentialDynamicValue))
            {
                return;
            }

            // Only a value made entirely of whitespace reaches this check, since null and empty
            // have already returned.
            if (string.IsNullOrWhiteSpace(credentialDynamicValue))
            {
                return;
            }

            // Expects exactly two non-empty parts separated by "|": "A1|C9" gives account A1 and
            // credential C9, and "A1||C9" also gives two parts because empty entries are dropped,
            // while "A1" or "A1|C9|X" has the wrong count and changes nothing.
            string[] splitFields = credentialDynamicValue.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);

            if (splitFields.Length != 2)
            {
                return;
            }

            credentialConnection.KasperskyAccountID = splitFields[0];
            credentialConnection.KasperskyCredentialID = splitFields[1];
            // Clearing the list flag makes Execute take the direct ID lookup instead of the
            // selection dialog.
            credentialConnection.KasperskyAlwaysPromptWithList = false;
        }
    }
}
