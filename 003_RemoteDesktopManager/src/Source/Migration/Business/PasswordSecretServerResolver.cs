/*
 * Caches Secret Server credentials per server and user in a static dictionary. GetCredential
 * builds a key from the connection's URL, organization, domain and user name. It returns a cached
 * credential when one exists, and otherwise prompts the user and caches the answer. With
 * UseMyAccountSettings, the user name comes from the user settings and is written back to them.
 * RemoveDatabase drops an entry so the next request prompts again.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class PasswordSecretServerResolver
    {
        /// <summary>
        /// Keys come from GetDatabaseKey, and entries live for the whole process unless removed.
        /// </summary>
        private static readonly Dictionary<string, SecretServerCredential> databaseList = new Dictionary<string, SecretServerCredential>();

        public static void AddDatabase(CredentialsConnection credentialsConnection, SecretServerCredential secretServerCredential)
        {
            // Dictionary.Add throws ArgumentException when an entry for the same key already
            // exists.
            databaseList.Add(GetDatabaseKey(credentialsConnection), secretServerCredential);

        }

        public static SecretServerCredential GetCredential(CredentialsConnection credentialsConnection)
        {
            if (credentialsConnection == null)
            {
                return null;
            }

            // Overwrites the connection's user name before the key is built, so the lookup uses
            // the account-setting name.
            if (credentialsConnection.UseMyAccountSettings)
            {
                credentialsConnection.SecretServerUsername = Kernel.DataSourceService.UserSettings.SecretServerUsername;
            }

            SecretServerCredential credential;

            if (databaseList.TryGetValue(GetDatabaseKey(credentialsConnection), out credential))
            {
                return credential;
            }

            credential = Kernel.UIService.ShowSecretServerPasswordView(credentialsConnection.SecretServerOrganization, credentialsConnection.SecretServerDomain, credentialsConnection.SecretServerUsername, credentialsConnection.SecretServerUseRadiusPassword);

            if (credential == null)
            {
                return null;
            }

            // If the user typed another name in the dialog, it is written to the connection and
            // saved to the user settings. The key below is then computed with the new name.
            if (credentialsConnection.UseMyAccountSettings && Kernel.DataSourceService.UserSettings.SecretServerUsername != credential.UserName)
            {
                credentialsConnection.SecretServerUsername = credential.UserName;
                Kernel.DataSourceService.UserSettings.SecretServerUsername = credential.UserName;
                Kernel.DataSourceService.SaveUserSettings();
            }


            databaseList.Add(GetDatabaseKey(credentialsConnection), credential);
            return credential;
        }

        public static void RemoveDatabase(CredentialsConnection credentialsConnection)
        {
            if (credentialsConnection == null)
            {
                return;
            }

            if (databaseList.ContainsKey(GetDatabaseKey(credentialsConnection)))
            {
                databaseList.Remove(GetDatabaseKey(credentialsConnection));
            }
        }


        private static string EnsureNotNull(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            return value;
        }

        /// <summary>
        /// Also normalises the four fields on the connection itself, replacing null with an empty
        /// string. Example: URL "srv", organization null, domain "Corp" and user "admin" give "SRV"
        /// + "" + "CORP" + "ADMIN" = "SRVCORPADMIN", so lookups ignore case.
        /// </summary>
        private static string GetDatabaseKey(CredentialsConnection credentialsConnection)
        {
            if (credentialsConnection == null)
            {
                return string.Empty;
            }

            credentialsConnection.SecretServerWebUrl = EnsureNotNull(credentialsConnection.SecretServerWebUrl);
            credentialsConnection.SecretServerOrganization = EnsureNotNull(credentialsConnection.SecretServerOrganization);
            credentialsConnection.SecretServerDomain = EnsureNotNull(credentialsConnection.SecretServerDomain);
            credentialsConnection.SecretServerUsername = EnsureNotNull(credentialsConnection.SecretServerUsername);

            return credentialsConnection.SecretServerWebUrl.ToUpper() + credentialsConnection.SecretServerOrganization.ToUpper() + credentialsConnection.SecretServerDomain.ToUpper() + credentialsConnection.SecretServerUsername.ToUpper();
        }
    }
}
