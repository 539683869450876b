/*
 * Resolves a user name and password from an account list reached through the Kernel's password
 * service. Execute signs the service in with either the stored master password or a freshly
 * prompted one. It takes the account ID and credential user name from a selection list or from the
 * stored settings, then returns the first credential in that account with an exactly matching user
 * name. Any exception inside Execute is caught, shown as a generic error and logged, and the
 * resolve fails. InjectDynamicValue presets the account and user name from a value of the form
 * "accountId||username".
 */
using Daldevel.RemoteDesktopManager.CredentialRepository.Enums;
using Daldevel.RemoteDesktopManager.Log;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.UI.Forms;
using Daldevel.RemoteDesktopManager.UITasks;
using PasswordManagerAccess.StickyPassword;
using System;
using System.Linq;
using System.Security.Cryptography;
using Daldevel.RemoteDesktopManager.UI.Forms.Controls;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class CredentialStickyPasswordResolver : CredentialResolver
	{
        public CredentialStickyPasswordResolver(CredentialsConnection credentialsConnection)
            : base(credentialsConnection, Daldevel.RemoteDesktopManager.CredentialResolveMode.DisplayResultOnFailure)
        {
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            try
            {
                var credential = credConnection.Credentials;
                var password = credential.StickyPasswordPassword;

                // When prompting is on, the stored password is ignored. A canceled login fails
                // without a message.
                if (credential.StickyPasswordAlwaysPromptForPassword)
                {
                    IStickyPasswordLoginResult login = Kernel.UIService.ShowStickyPasswordLogin();

                    if (login.Canceled)
                    {
                        return false;
                    }

                    password = login.Password;
                }

                // Initialize must succeed before GetAccounts or GetAccount is called; a false
                // result fails quietly.
                if (!Kernel.StickyPasswordService.Initialize(credential.StickyPasswordUsername, password))
                {
                    return false;
                }

                Int64 accountID;
                String credentialUsername;

                if (credential.StickyPasswordAlwaysPromptWithList)
                {
                    // The list needs user interaction, so any mode other than
                    // DisplayResultOnFailure fails here.
                    if (this.CredentialResolveMode != Daldevel.RemoteDesktopManager.CredentialResolveMode.DisplayResultOnFailure)
                    {
                        return false;
                    }

                    // The stored account name is passed to the list. The user's choice replaces
                    // the stored account ID and user name for this call only; nothing is written
                    // back to the settings.
                    var result = Kernel.UIService.ShowSelectStickyPasswordEntry(credential.StickyPasswordUsername, password, Kernel.StickyPasswordService.GetAccounts(), credential.StickyPasswordAccountName);

                    if (result.Canceled)
                    {
                        return false;
                    }

                    accountID = result.AccountId;
                    credentialUsername = result.CredentialUsername;
                }   
                else
                {
                    accountID = credential.StickyPasswordAccountId;
                    credentialUsername = credential.StickyPasswordCredentialUsername;
                }

                var account = Kernel.StickyPasswordService.GetAccount(accountID);

                if (account == null)
                {
                    return false;
                }

                // The comparison is exact and case-sensitive. With duplicate user names the first
                // record wins; with no match the resolve fails.
                foreach (var record in account.Credentials)
                {
                    if (record.Username == credentialUsername)
                    {
                        this.UserName = record.Username;
                        this.Password = record.Password;
                        return true;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return false;
            }
        }

        /// <summary>
        /// A non-empty dynamic value on the connection means InjectDynamicValue supplies the
        /// account, so no prompt is reported. Otherwise either prompt flag counts.
        /// </summary>
        public override bool HasPromptForCredentials(Connection connection)
		{
			if (!String.IsNullOrEmpty(connection.CredentialDynamicValue))
			{
				return false;
			}

			return this.credentialsConnection.StickyPasswordAlwaysPromptForPassword || this.credentialsConnection.StickyPasswordAlwaysPromptWithList;
		}

		public override void InjectDynamicValue(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
		{
			String dynamicValue = Business.CredentialResolver.GetCredentialDynamicValue(owner, destination);

			if (owner == null || credentialConnection == null || String.IsNullOrEmpty(dynamicValue))
			{
				return;
			}

			// For example "42||admin" gives account 42 and user name "admin". Any other part
			// count, such as a user name that itself contains "||", leaves the settings unchanged.
			String[] ids = dynamicValue.Split(new String[] { "||" }, StringSplitOptions.None);

			if (ids.Count() != 2)
			{
				return;
			}

			String accountId = ids[0];
			String credUsername = ids[1];

			// A non-numeric account part makes Convert.ToInt64 throw a FormatException before any
			// field is assigned.
			credentialConnection.StickyPasswordAccountId = Convert.ToInt64(accountId);
			credentialConnection.StickyPasswordCredentialUsername = credUsername;
			credentialConnection.StickyPasswordAlwaysPromptWithList = false;
		}
	}
}
