/*
 * Gets a username, domain and password from a SolroTiark server for a connection. Execute first
 * needs an RDMPro license and a resolve mode. It takes the SolroTiark login from one of three
 * places: an AAM credential entry resolved through its own resolver, the user's account settings,
 * or the connection's fields. An RSA SecurID code can be appended to the password. It then logs
 * in, picks the account from a stored ID or a list the user chooses from, fetches username and
 * domain, fetches the password with an optional reason and ticket, and logs off in a finally
 * block. InjectDynamicValue can set either the account ID or a safe name and keywords beforehand,
 * and it turns the list prompt off.
 */
using System;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialSolroTiarkResolver : CredentialResolver
    {
        public CredentialSolroTiarkResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.DialogBox)
        {
            // Credentials from this resolver start out not allowed for insecure use.
            CanUseInsecure = false;
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            try
            {
                // The license check comes before the resolve-mode check, so an unlicensed call
                // fails and is logged even in mode None.
                if (!RegistrationManager.IsLicensed(ProductLicense.ProductTypes.RDMPro, true))
                {
                    LogManager.LogInvalidLicense(EngineCurrencyManager.DataSourceEngine.FindConnection(owner.CredentialConnectionID), ProductLicense.ProductTypes.RDMPro);
                    return false;
                }

                if (CredentialResolveMode == CredentialResolveMode.None)
                    return false;

                base.Execute(credConnection, owner, destination);

                CredentialsConnection credentialsConnection = credConnection.Credentials;
                string solroTiarkUsername;
                string solroTiarkPassword;
                string solroTiarkVirtualDirectoryName;
                string solroTiarkToken;

                // A linked AAM entry takes priority over both the account settings and the
                // connection's own login.
                if (!string.IsNullOrEmpty(credentialsConnection.SolroTiarkAAMConnectionID))
                {
                    var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(credentialsConnection.SolroTiarkAAMConnectionID);

                    if (connection == null)
                    {
                        UIManager.ShowErrorMessage(MsgResources.TheAAMCredentialIsRequired);
                        throw new UserCancelConnectionException();
                    }

                    var resolver = CredentialTypeManager.GetResolver(connection.Credentials);

                    if (resolver == null)
                    {
                        LogManager.LogDebug("AAM CredentialResolver was null.");
                        throw new UserCancelConnectionException();
                    }

                    try
                    {
                        // The AAM entry is resolved with no owner and for a Session destination. A
                        // false result counts as cancellation.
                        if (!resolver.Execute(connection, null, CredentialRepositoryDestination.Session))
                        {
                            throw new UserCancelConnectionException();
                        }

                        solroTiarkUsername = resolver.UserName;
                        solroTiarkPassword = resolver.Password;
                    }
                    catch (Exception e1)
                    {
                        // Every failure in the nested resolver becomes a cancellation. Errors
                        // other than cancellation are logged first so their cause is kept.
                        if (!(e1 is UserCancelConnectionException))
                        {
                            LogManager.LogDebug(e1);
                        }
                        throw new UserCancelConnectionException();
                    }
                }
                else if (credentialsConnection.SolroTiarkUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
                {
                    // Only the username is checked. If it is empty and no dialog is allowed, the
                    // call fails without prompting.
                    if (string.IsNullOrEmpty(DataSourceService.UserSettings.SolroTiarkUsername))
                    {
                        if (CredentialResolveMode != CredentialResolveMode.DialogBox)
                            return false;

                        if (!UIService.ShowSolroTiarkMyAccountSettings())
                            return false;
                    }

                    solroTiarkUsername = DataSourceService.UserSettings.SolroTiarkUsername;
                    solroTiarkPassword = DataSourceService.UserSettings.SolroTiarkPassword;

                    // The RSA SecurID password is added straight onto the end of the login
                    // password. For example, a password "pw" and a code "123456" become
                    // "pw123456".
                    if (DataSourceManager.UserSettings.SolroTiarkAppendRSASecurIDCodeToPassword && !string.IsNullOrEmpty(DataSourceManager.UserSettings.SolroTiarkRSASecurIDConnectionID))
                    {
                        var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(DataSourceManager.UserSettings.SolroTiarkRSASecurIDConnectionID);

                        if (connection == null)
                        {
                            UIManager.ShowErrorMessage(MsgResources.TheRSASecurIDCredentialIsRequired);
                            throw new UserCancelConnectionException();
                        }

                        var resolver = CredentialTypeManager.GetResolver(connection.Credentials);

                        if (resolver == null)
                        {
                            LogManager.LogDebug("RSA CredentialResolver was null.");
                            throw new UserCancelConnectionException();
                        }

                        try
                        {
                            if (!resolver.Execute(connection, null, CredentialRepositoryDestination.Session))
                            {
                                throw new UserCancelConnectionException();
                            }

                            solroTiarkPassword += resolver.Password;
                        }
                        catch (Exception e1)
                        {
                            if (!(e1 is UserCancelConnectionException))
                            {
                                LogManager.LogDebug(e1);
                            }
                            throw new UserCancelConnectionException();
                        }
                    }
                }
                else
                {
                    // Same as the account-settings path, but reading the login and RSA settings
                    // stored on the connection.
                    solroTiarkUsername = credentialsConnection.SolroTiarkUsername;
                    solroTiarkPassword = credentialsConnection.SolroTiarkPassword;

                    if (credentialsConnection.SolroTiarkAppendRSASecurIDCodeToPassword && !string.IsNullOrEmpty(credentialsConnection.SolroTiarkRSASecurIDConnectionID))
                    {
                        var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(credentialsConnection.SolroTiarkRSASecurIDConnectionID);

                        if (connection == null)
                        {
                            UIManager.ShowErrorMessage(MsgResources.TheRSASecurIDCredentialIsRequired);
                            throw new UserCancelConnectionException();
                        }

                        var resolver = CredentialTypeManager.GetResolver(connection.Credentials);

                        if (resolver == null)
                        {
                            LogManager.LogDebug("RSA CredentialResolver was null.");
                            throw new UserCancelConnectionException();
                        }

                        try
                        {
                            if (!resolver.Execute(connection, null, CredentialRepositoryDestination.Session))
                            {
                                throw new UserCancelConnectionException();
                            }

                            solroTiarkPassword += resolver.Password;
                        }
                        catch (Exception e1)
                        {
                            if (!(e1 is UserCancelConnectionException))
                            {
                                LogManager.LogDebug(e1);
                            }
                            throw new UserCancelConnectionException();
                        }
                    }
                }

                // A blank virtual directory name falls back to "PasswordVault".
                solroTiarkVirtualDirectoryName = !string.IsNullOrEmpty(credentialsConnection.SolroTiarkVirtualDirectoryName) ? credentialsConnection.SolroTiarkVirtualDirectoryName : "PasswordVault";
                // The token starts as null so the finally block can tell whether a login happened.
                solroTiarkToken = null;

                try
                {
                    // A null token means the login did not succeed. The user is told, and the
                    // attempt ends as a cancellation.
                    solroTiarkToken = SolroTiarkManager.Login(credentialsConnection.SolroTiarkUrl, solroTiarkVirtualDirectoryName, SolroTiarkManager.GetAPIVersion(credentialsConnection), credentialsConnection.SolroTiarkAuthenticationMode, solroTiarkUsername, solroTiarkPassword);

                    if (solroTiarkToken == null)
                    {
                        UIService.ShowMessage(MsgResources.SolroTiarkUnableToConnectToServer);
                        throw new UserCancelConnectionException();
                    }

                    string solroTiarkAccountId = credentialsConnection.SolroTiarkAccountID;
                    // With list prompting, the account the user picks replaces any stored account
                    // ID. Having no safes, or closing the picker without a choice, cancels the
                    // attempt.
                    if (credentialsConnection.SolroTiarkAlwaysPromptWithList)
                    {
                        var safes = SolroTiarkManager.GetAllSafes(credentialsConnection.SolroTiarkUrl, solroTiarkVirtualDirectoryName, solroTiarkToken);

                        if (safes == null || safes.Length < 1)
                        {
                            UIService.ShowErrorMessage(MsgResources.SolroTiarkNoSafeCouldBeFound);
                            throw new UserCancelConnectionException();
                        }

                        var account = UIService.ShowSelectSolroTiarkAccount(safes, credentialsConnection.SolroTiarkUrl, solroTiarkVirtualDirectoryName, solroTiarkToken);
                        if (account == null)
                        {
                            throw new UserCancelConnectionException();
                        }

                        solroTiarkAccountId = account.ID;
                    }

                    if (!string.IsNullOrEmpty(solroTiarkAccountId))
                    {

                        string solroTiarkReason = string.Empty;
                        string solroTiarkTicketSystem = string.Empty;
                        int solroTiarkTicketNumber = 0;

                        // The reason and ticket dialog runs only when one of the two is asked for.
                        // Otherwise an empty reason, an empty ticket system and ticket number 0
                        // are sent.
                        if (credentialsConnection.SolroTiarkAskForTicket || credentialsConnection.SolroTiarkAskForReason)
                        {
                            var result = UIService.ShowSolroTiarkAskOptions(credentialsConnection.SolroTiarkAskForTicket, credentialsConnection.SolroTiarkTicketingSystem, credentialsConnection.SolroTiarkAskForReason);

                            if (result.Canceled)
                            {
                                throw new UserCancelConnectionException();
                            }

                            solroTiarkReason = result.Reason;
                            solroTiarkTicketSystem = result.TicketingSystem;
                            solroTiarkTicketNumber = result.TicketNumber;
                        }

                        // Username and domain come from the account record, with the domain found
                        // by the connection's domain search settings. The password needs a
                        // separate call that carries the reason and ticket.
                        SolroTiarkAccountV10 account = SolroTiarkManager.GetAccount(
                            credentialsConnection.SolroTiarkUrl,
                            solroTiarkVirtualDirectoryName,
                            solroTiarkToken,
                            solroTiarkAccountId,
                            credentialsConnection.SolroTiarkDomainSearchMethod,
                            credentialsConnection.SolroTiarkDomainField,
                            credentialsConnection.SolroTiarkDomainCustomField);

                        UserName = account.Username;
                        Domain = account.Domain;
                        Password = SolroTiarkManager.GetAccountPassword(credentialsConnection.SolroTiarkUrl, solroTiarkVirtualDirectoryName, solroTiarkToken, solroTiarkAccountId, solroTiarkReason, solroTiarkTicketSystem, solroTiarkTicketNumber, string.Empty);
                    }
                    else
                    {
                        // With no account ID, an error is shown but the method still returns true
                        // and leaves the credentials unset.
                        UIService.ShowErrorMessage(MsgResources.SolroTiarkNoAccountsCouldBeFound);
                    }

                    return true;
                }
                finally
                {
                    // Logoff runs whenever a token was obtained, including after a cancellation or
                    // an error thrown after login.
                    if (solroTiarkToken != null)
                    {
                        SolroTiarkManager.Logoff(credentialsConnection.SolroTiarkUrl, solroTiarkVirtualDirectoryName, SolroTiarkManager.GetAPIVersion(credentialsConnection), solroTiarkToken);
                    }
                }
            }
            catch (Exception e)
            {
                // Cancellations are passed on to the caller. Any other error is logged quietly and
                // reported as false.
                if (ErrorService.IsException<UserCancelConnectionException>(e))
                    throw;

                LogManager.LogSilentErrorWithoutErrorHandling(e);
                return false;
            }
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            // A prompt is expected only when no dynamic value is present and the resolver's own
            // credentials ask for the list.
            return string.IsNullOrEmpty(connection.CredentialDynamicValue) && credentialsConnection.SolroTiarkAlwaysPromptWithList;
        }

        public override void InjectDynamicValue(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            var dynamicValue = GetCredentialDynamicValue(owner, destination);

            if (owner == null || credentialConnection == null || string.IsNullOrEmpty(dynamicValue))
                return;

            // Whitespace-only values are also ignored, which the empty check above does not catch.
            if (string.IsNullOrWhiteSpace(dynamicValue))
                return;

            // Splitting on "||" with empty entries removed decides the form. "Safe1||web" gives
            // safe name "Safe1" and keywords "web". "Safe1||" gives one entry, so the whole string
            // "Safe1||" becomes the account ID. "a||b||c" gives three entries and is also taken
            // whole as the account ID.
            string[] values = dynamicValue.Split(new [] { "||" }, StringSplitOptions.RemoveEmptyEntries);

            if (values.Length == 2)
            {
                string solroTiarkSafeName = values[0];
                string solroTiarkKeywords = values[1];

                credentialConnection.SolroTiarkSafeName = solroTiarkSafeName;
                credentialConnection.SolroTiarkKeywords = solroTiarkKeywords;
            }
            else
            {
                string solroTiarkAccountId = dynamicValue;

                credentialConnection.SolroTiarkAccountID = solroTiarkAccountId;
            }

            // Turning list prompting off makes Execute use the injected values instead of asking
            // the user.
            credentialConnection.SolroTiarkAlwaysPromptWithList = false;
        }

    }
}
