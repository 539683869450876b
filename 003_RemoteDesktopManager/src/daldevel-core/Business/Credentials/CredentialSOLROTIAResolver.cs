/*
 * Fetches a username, domain and password for a connection from an entry in a remote credential
 * repository, reached through an RDMSConnectionDataSource. Execute configures the data source from
 * the entry's server, authentication and repository settings, and fills in a login from My Account
 * settings or from the entry. It then works out the target entry ID, either through a selection
 * dialog or from a stored ID, and reads that entry's details. Failures after setup are shown to
 * the user and raised as UserCancelConnectionException. InjectDynamicValue stores a credential ID
 * taken from the dynamic value.
 */
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialSOLROTIAResolver : CredentialResolver
    {
        public CredentialSOLROTIAResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Enabled)
        {
        }

        /// <summary>
        /// Returns false only in Disabled mode or when the mode does not allow a needed prompt;
        /// every other failure throws a cancel.
        /// </summary>
        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (this.CredentialResolveMode == CredentialResolveMode.Disabled)
            {
                return false;
            }

            base.Execute(credConnection, owner, destination);

            var credentials = credConnection.Credentials;

            RDMSConnectionDataSource dataSource = new RDMSConnectionDataSource();
            dataSource.Server = credentials.SOLROTIAServer;
            dataSource.UseAzureADAuthentication = credentials.SOLROTIAUseAzureADAuthentication;
            dataSource.UseWindowsAuthentication = credentials.SOLROTIAUseWindowsAuthentication;
            dataSource.RepositoryID = credentials.SOLROTIARepositoryID;
            // The data source is set to credential mode and is used in this method for both the
            // selection dialog and the detail lookup.
            dataSource.IsDVLSCredentialMode = true;

            string username;
            string password;

            if (credentials.SOLROTIAUseMyAccountSettings)
            {
                // The settings dialog opens when either stored value is empty, and cancelling it
                // aborts the connection.
                if (string.IsNullOrEmpty(DataSourceService.UserSettings.SOLROTIAUsername) || string.IsNullOrEmpty(DataSourceService.UserSettings.SOLROTIAPassword))
                {
                    if (this.CredentialResolveMode != CredentialResolveMode.Enabled)
                    {
                        return false;
                    }
                    else
                    {
                        if (!UIService.ShowSOLROTIAMyAccountSettings())
                        {
                            throw new UserCancelConnectionException();
                        }
                    }
                }

                username = DataSourceService.UserSettings.SOLROTIAUsername;
                password = DataSourceService.UserSettings.SOLROTIAPassword;
            }
            else
            {
                username = credentials.SOLROTIAUsername;
                password = credentials.SOLROTIAPassword;
            }

            dataSource.UserName = username;
            dataSource.Password = password;

            try
            {
                // Guid.Empty marks that no entry has been chosen and is checked after the switch.
                Guid solrotiaEntryID = Guid.Empty;

                switch (credentials.SOLROTIAMethod)
                {
                    case SOLROTIAMethod.Regex:
                        {
                            // The filter is rewritten in place on the entry's credentials: each
                            // backslash becomes a placeholder token, and then variables are
                            // expanded.
                            credentials.SOLROTIAFilter = credentials.SOLROTIAFilter.Replace("\\", "@@||@@");
                            credentials.SOLROTIAFilter = VariableManager.ExpandVariables(credentials.SOLROTIAFilter);

                            // Guid.Parse throws on a malformed repository ID, and the catch below
                            // turns that into an error message and a cancel.
                            var returnedEntrySummary = UIService.SelectSolrotiaEntry(dataSource, Guid.Parse(credentials.SOLROTIARepositoryID), credConnection);

                            if (returnedEntrySummary == null)
                            {
                                throw new UserCancelConnectionException();
                            }

                            solrotiaEntryID = returnedEntrySummary.Id;
                            break;
                        }
                    case SOLROTIAMethod.PromptSearch:
                        {
                            if (this.CredentialResolveMode != CredentialResolveMode.Enabled)
                            {
                                return false;
                            }

                            var returnedEntrySummary = UIService.SelectSolrotiaEntry(dataSource, Guid.Parse(credentials.SOLROTIARepositoryID), credConnection);

                            if (returnedEntrySummary == null)
                            {
                                throw new UserCancelConnectionException();
                            }

                            solrotiaEntryID = returnedEntrySummary.Id;
                            break;
                        }
                    // Any other method uses the saved or injected credential ID; an empty ID
                    // leaves Guid.Empty and leads to the not-found error, and a malformed one
                    // throws inside Guid.Parse.
                    default:
                        {
                            if (!string.IsNullOrEmpty(credentials.SOLROTIACredentialId))
                            {
                                solrotiaEntryID = Guid.Parse(credentials.SOLROTIACredentialId);
                            }
                            break;
                        }
                }

                if (solrotiaEntryID == Guid.Empty)
                {
                    UIService.ShowErrorMessage(MsgResources.UnableToFindTheEntryInSOLROTIAPleaseMakeSureYourSettingsAreValid);
                    throw new UserCancelConnectionException();
                }

                // The details come from the same data source, so they are read with the login
                // chosen above.
                var entryDetail = dataSource.GetCredentialEntryDetails(solrotiaEntryID);

                if (entryDetail == null)
                {
                    UIService.ShowErrorMessage(MsgResources.UnableToFindTheEntryInSOLROTIAPleaseMakeSureYourSettingsAreValid);
                    throw new UserCancelConnectionException();
                }   

                this.UserName = entryDetail.UserName;
                this.Domain = entryDetail.Domain;
                this.Password = entryDetail.Password;

                return true;
            }
            catch (Exception ex)
            {
                // Cancellation exceptions, as recognized by ErrorService, pass through unchanged;
                // anything else is logged, shown together with its message and converted to a
                // cancel.
                if (ErrorService.IsException<UserCancelConnectionException>(ex))
                {
                    throw;
                }

                LogManager.LogDebug(ex, false, true);
                UIService.ShowErrorMessage(MsgResources.UnableToConnectToDaldevelPasswordServer + "\r\n\r\n" + ex.Message);

                throw new UserCancelConnectionException();
            }
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // A dynamic value names the entry, so no prompt is reported; otherwise the list flag
            // decides.
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
            {
                return false;
            }

            return credentialsConnection.SOLROTIAAlwaysPromptWithList;
        }

        public override void InjectDynamicValue(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            string credentialDynamicValue = CredentialResolver.GetCredentialDynamicValue(owner, destination);

            if (owner == null || credentialConnection == null || string.IsNullOrEmpty(credentialDynamicValue))
            {
                return;
            }

            // The raw value becomes the credential ID, which the default path of Execute parses as
            // a GUID, and the list flag reported by HasPromptForCredentials is cleared.
            credentialConnection.SOLROTIACredentialId = credentialDynamicValue;
            credentialConnection.SOLROTIAAlwaysPromptWithList = false;
        }
    }
}
