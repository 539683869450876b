/*
 * Fetches a username and password from a Dashlane vault for a connection. Execute takes the
 * Dashlane login either from the user's account settings or from the connection's own fields, and
 * opens the vault with it. It then picks the account either from a list the user chooses from or
 * from a stored account ID, and copies that account's username and password onto the resolver.
 * InjectDynamicValue can first write an account ID into the credentials and turn the list prompt
 * off, so a later Execute goes straight to that account.
 */
using System;
using PasswordManagerAccess.Dashlane;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialDashlaneResolver : CredentialResolver
    {
        public CredentialDashlaneResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.DialogBox)
        {
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            // With no resolve mode the resolver must not open the vault or show any UI, so it
            // reports failure at once.
            if (CredentialResolveMode == CredentialResolveMode.None)
                return false;

            base.Execute(credConnection, owner, destination);

            CredentialsConnection credentialsConnection = credConnection.Credentials;

            string username;
            string password;
            string uki;

            if (credentialsConnection.DashlaneUseMyAccountSettings)
            {
                if (string.IsNullOrEmpty(DataSourceService.UserSettings.DashlaneUsername) || string.IsNullOrEmpty(DataSourceService.UserSettings.DashlanePassword) || string.IsNullOrEmpty(DataSourceService.UserSettings.DashlaneUki))
                {
                    // When any of the three stored account values is missing, the user is asked to
                    // fill them in. Declining ends with false. The settings are read again after
                    // the dialog, so values entered there are the ones used.
                    if (!UIService.ShowDashlaneMyAccountSettings())
                        return false;
                }

                username = DataSourceService.UserSettings.DashlaneUsername;
                password = DataSourceService.UserSettings.DashlanePassword;
                uki = DataSourceService.UserSettings.DashlaneUki;

            }
            else
            {
                username = credentialsConnection.DashlaneUsername;
                password = credentialsConnection.DashlanePassword;
                uki = credentialsConnection.DashlaneUKI;
            }

            // Only username and password are required here. An empty UKI is still passed on to
            // Vault.Open.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                UIService.ShowErrorMessage(MsgResources.TheUsernameAndPasswordAreRequired,false);
                return false;
            }

            try
            {
                var vault = Vault.Open(username, password, uki, new DashlaneUI());
                Account account;
                if (credentialsConnection.DashlaneAlwaysPromptWithList)
                {
                    // Choosing from the list needs a dialog, so in any mode other than DialogBox
                    // the call fails instead of prompting.
                    if (CredentialResolveMode != CredentialResolveMode.DialogBox)
                        return false;

                    account = UIService.SelectDashlaneEntry(vault);
                }
                else
                {
                    if (string.IsNullOrEmpty(credentialsConnection.DashlaneAccountID))
                    {
                        ShowErrorMessage(MsgResources.TheAccountIDIsInvalid);
                        return false;
                    }

                    account = DashlaneHelper.GetAccount(vault, credentialsConnection.DashlaneAccountID);
                }
                // A null account ends with false and leaves UserName and Password unset.
                if (account == null)
                {
                    return false;
                }

                UserName = account.Username;
                Password = account.Password;

                return true;
            }
            catch
            {
                // Any exception from opening the vault or reading the account is swallowed and
                // shows up only as false.
                return false;
            }
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // A dynamic value already names the account, so no prompt is reported. Otherwise the
            // answer comes from the prompt flags on the resolver's own credentials, not on the
            // connection passed in.
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
                return false;

            return credentialsConnection.PromptForPassword || credentialsConnection.PassPortalPromptForOrganizationPassphrase || credentialsConnection.PassPortalPromptWithPasswordList;
        }

        public override void InjectDynamicValue(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            var dynamicValue = GetCredentialDynamicValue(owner, destination);

            if (owner == null || credentialConnection == null || string.IsNullOrEmpty(dynamicValue))
                return;

            // The value must split into exactly one part, which means it contains no '|'. For
            // example, "A1B2" gives one part and becomes the account ID, while "A1|B2" gives two
            // parts and nothing is injected.
            var values = dynamicValue.Split('|');

            if (values.Count() != 1)
                return;

            string acountID = values[0];

            credentialConnection.DashlaneAccountID = acountID;
            // Clearing both prompt flags makes Execute use the injected ID instead of asking the
            // user.
            credentialConnection.PromptForCredential = false;
            credentialConnection.DashlaneAlwaysPromptWithList = false;
        }
    }
}
