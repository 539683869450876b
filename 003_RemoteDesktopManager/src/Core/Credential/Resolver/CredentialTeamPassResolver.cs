/*
 * Resolves credentials from a team password service in one of two ways. With the list flag on in
 * interactive mode, the user picks an entry, using either the personal API key from user settings
 * or the key stored on the credential settings. Otherwise one item is fetched by account ID, and
 * its first row supplies the user name and password. InjectDynamicValue presets the account ID and
 * turns the list off, which sends Execute down the direct fetch.
 */
using System;
using Daldevel.RemoteDesktopManager.Log;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.UITasks;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialTeamPassResolver : CredentialResolver
    {
        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (this.CredentialResolveMode == Daldevel.RemoteDesktopManager.CredentialResolveMode.Disabled)
            {
                return false;
            }

            base.Execute(credConnection, owner, destination);

            CredentialsConnection cred = credConnection.Credentials;

            if (cred.TeamPassAlwaysPromptWithList)
            {
                // Only DisplayResultOnFailure can show the selection list; other modes fail here.
                if (this.CredentialResolveMode != Daldevel.RemoteDesktopManager.CredentialResolveMode.DisplayResultOnFailure)
                {
                    return false;
                }
                var apikey = cred.TeamPassUsePersonalCredential
                    ? Kernel.DataSourceService.UserSettings.TeamPassApiKey
                    : cred.TeamPassApiKey;
                var result = Kernel.UIService.ShowTeamPassCredentialsSelection(cred.TeamPassHost, apikey, cred.TeamPassUsername, cred.TeamPassUsePersonalCredential);
                // On cancel, UserName and Password stay unset, and Execute still returns true.
                if (!result.Cancel)
                {
                    this.UserName = result.Login;
                    this.Password = result.Password;
                }
            }
            else
            {
                // The result is read at row 0: column 0 is the user name and column 1 the
                // password.
                string[,] teampassresult = Kernel.TeamPassService.GetItem(cred.TeamPassHost, cred.TeamPassApiKey, cred.TeamPassAccountID);


                this.UserName = teampassresult[0, 0];
                this.Password = teampassresult[0, 1];
            }

            return true;
        }

        public override void InjectDynamicValue(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            String dynamicValue = Business.CredentialResolver.GetCredentialDynamicValue(owner, destination);

            if (owner == null || credentialConnection == null || String.IsNullOrEmpty(dynamicValue))
            {
                return;
            }

            credentialConnection.TeamPassAccountID = dynamicValue;
            credentialConnection.TeamPassAlwaysPromptWithList = false;
        }

        public CredentialTeamPassResolver(CredentialsConnection credentialsConnection)
            : base(credentialsConnection, Daldevel.RemoteDesktopManager.CredentialResolveMode.DisplayResultOnFailure)
        {
        }
    }
}
