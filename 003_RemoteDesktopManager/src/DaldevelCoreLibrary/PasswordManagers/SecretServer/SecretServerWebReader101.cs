/*
 * Reads credentials and folder or secret listings from a SOAP-style Secret Server web service for
 * remote connections. The constructor runs the whole sign-in: it checks the URL, then makes up to
 * three attempts to get a credential and a token through GetToken, and records the outcome in
 * authenticateResult. Every public reader checks that shared state first and returns null, empty
 * or false when there is no service or no error-free token. After that it sends the stored token
 * with each service call. GetEntries and GetFolders turn the flat folder list into
 * backslash-joined paths by walking parent ids. GetCredentials also handles check-out conflicts
 * and comment prompts before it maps secret fields to username, domain, password and private key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.SSWebService101;
using SecretSummary = Daldevel.RemoteDesktopManager.SSWebService101.SecretSummary;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer
{
    public class SecretServerWebReader101 : ISecretServerAdapter, IDisposable
    {
        /// <summary>
        /// Connection settings that hold the service URL and the optional field names used to pick
        /// the username, domain and password items.
        /// </summary>
        readonly CredentialsConnection credentialConnection;
        /// <summary>
        /// Credential from the most recent attempt in the constructor loop; it stays null when the
        /// URL check returns early or the resolver yields nothing.
        /// </summary>
        readonly SecretServerCredential secretServerCredential;
        /// <summary>
        /// Stays null when the URL is the Windows-auth endpoint or is malformed, and every reader
        /// checks for that before calling the service.
        /// </summary>
        readonly SSWebService service;
        /// <summary>
        /// Result of the last sign-in attempt. It stays set even when it carries errors, so
        /// IsConnected and the readers test both for null and for an empty Errors array.
        /// </summary>
        SecretServerAuthenticateResult authenticateResult;

        public SecretServerWebReader101(CredentialsConnection credentialConnection)
        {
            this.credentialConnection = credentialConnection;
            // The case-insensitive match on the URL stops construction before a service is
            // created, which leaves the reader permanently disconnected.
            if (!string.IsNullOrEmpty(credentialConnection.SecretServerWebUrl) && credentialConnection.SecretServerWebUrl.ToLower().Contains("sswinauthwebservice"))
            {
                authenticateResult = null;
                return;
            }

            if (string.IsNullOrEmpty(credentialConnection.SecretServerWebUrl) || !Uri.IsWellFormedUriString(credentialConnection.SecretServerWebUrl, UriKind.RelativeOrAbsolute))
            {
                authenticateResult = null;
                LogManager.LogInfo("SecretServerWebReader - invalid url format");
                return;
            }

            // The counter is increased only after a credential is obtained, so a null credential
            // ends construction at once rather than using up an attempt.
            service = new SSWebService {Url = credentialConnection.SecretServerWebUrl};
            int num = 0;
            authenticateResult = null;
            while (num < 3)
            {
                secretServerCredential = null;
                try
                {
                    // A resolver exception is logged and shown. The credential then stays null,
                    // and the check below ends the constructor.
                    secretServerCredential = PasswordSecretServerResolver.GetCredential(credentialConnection);
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex, true);
                    UIService.ShowMessage(ex.Message);
                }

                if (secretServerCredential == null)
                {
                    return;
                }
                ++num;
                switch (GetToken(secretServerCredential))
                {
                    case SecretServerResult.OK:
                        // On success the stored entry for this connection is replaced with the
                        // credential that just worked, which now carries the token that GetToken
                        // attached to it.
                        PasswordSecretServerResolver.RemoveDatabase(credentialConnection);
                        PasswordSecretServerResolver.AddDatabase(credentialConnection, secretServerCredential);
                        return;
                    case SecretServerResult.AccessDenied:
                        UIService.ShowErrorMessage(MsgResources.AccessDenied);
                        break;
                    case SecretServerResult.LoginFailed:
                        UIService.ShowErrorMessage(MsgResources.LoginFailed);
                        break;
                    case SecretServerResult.InvalidUrl:
                        UIService.ShowErrorMessage(MsgResources.TheServerUrlIsInvalid);
                        break;
                    case SecretServerResult.UnknownError:
                        UIService.ShowErrorMessage(MsgResources.UnknownError);
                        break;
                    case SecretServerResult.VerificationFailed:
                        UIService.ShowErrorMessage(MsgResources.VerificationCodeFailed);
                        break;
                    case SecretServerResult.VerificationNeeded:
                        UIService.ShowErrorMessage(MsgResources.VerificationCodeNeeded);
                        break;
                    default:
                        break;
                }
                // Every failed attempt removes the stored entry for this connection before the
                // loop asks for a credential again. After three failed attempts the loop exits,
                // and only the log line below records it.
                PasswordSecretServerResolver.RemoveDatabase(credentialConnection);
            }

            LogManager.LogInfo("SecretServerWebReader - three invalid attempts, exiting");
        }

        public bool IsConnected
        {
            get
            {
                // True only when a sign-in produced a result with no errors; a failed attempt
                // leaves a non-null result with errors, so this reads false.
                return authenticateResult != null && authenticateResult.Errors.Length == 0;
            }
        }

        /// <summary>
        /// Close and Dispose both go through Dispose(bool), so either one releases the web service
        /// proxy.
        /// </summary>
        public void Close()
        {
            Dispose(true);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Returns null when the reader is disconnected or the id is not an integer. An empty
        /// result means the secret was unreadable or checked out, and cancelling a prompt throws
        /// UserCancelConnectionException.
        /// </summary>
        public SecretServerGetCredentialsResult GetCredentials(string secretId)
        {
            if (service == null)
            {
                return null;
            }
            if (authenticateResult == null || authenticateResult.Errors.Length != 0)
            {
                return null;
            }
            int id;
            if (!int.TryParse(secretId, out id))
            {
                return null;
            }

            GetCheckOutStatusResult statusResult = service.GetCheckOutStatus(authenticateResult.Token, id);
            // A check-out by the current user passes straight through. Only a different user id
            // leads to the check-in prompt, and a null WhoAmI result also skips the prompt.
            if (statusResult.IsCheckedOut)
            {
                //Check who is checkout this ID
                UserInfoResult info = service.WhoAmI(authenticateResult.Token);
                if (info != null)
                {
                    if (info.UserId != statusResult.CheckOutUserId)
                    {
                        string minutesRemaining = FormatManager.FormatTimeSpan(TimeSpan.FromMinutes(statusResult.CheckOutMinutesRemaining));
                        if (UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.ThisSecretServerCredentialIsCurrentlyCheckedOutByXForYDoYouWishToCheckInTheCredential, statusResult.CheckOutUserDisplayName, minutesRemaining)) == System.Windows.Forms.DialogResult.Yes)
                        {
                            CheckInResult checkInResult = service.CheckIn(authenticateResult.Token, id);
                            if(checkInResult.Errors.Length > 0)
                            {
                                UIService.ShowErrorMessage(MsgResources.TheCheckInFailedMakeSureYouHaveSufficientPermissions);
                                // A failed check-in is treated like the user declining, so the
                                // caller gets a cancellation rather than a partial credential.
                                throw new UserCancelConnectionException();
                            }
                        }
                        else
                        {
                            throw new UserCancelConnectionException();
                        }
                    }
                }
            }

            // The first request sends no comment codes; a comment is supplied only after the
            // server reports that one is needed.
            GetSecretResult secret = service.GetSecret(authenticateResult.Token, id, true, null);

            if(secret.SecretError != null)
            {
                if (secret.SecretError.ErrorCode == "CHECKOUT")
                {
                    // The remaining time and the user name come from the status fetched before any
                    // check-in, so the message shows that earlier state.
                    string minutesRemaining = FormatManager.FormatTimeSpan(TimeSpan.FromMinutes(statusResult.CheckOutMinutesRemaining));
                    UIService.ShowErrorMessage(string.Format(MsgResources.YouCannotAccessThisSecretServerCredentialAsItIsCurrentlyCheckedOutByXForY, statusResult.CheckOutUserDisplayName, minutesRemaining));
                    return new SecretServerGetCredentialsResult();
                }
            }

            // The comment prompt runs only when the server returned at least one error string and
            // a SecretError, and only once: the retried request replaces the secret and the loop
            // breaks.
            foreach (string err in secret.Errors)
            {
                if (secret.SecretError != null)
                {
                    if (secret.SecretError.ErrorCode == "COMMENT" || err.Contains("requires a comment"))
                    {
                        string commentary = UIService.GetSecretServerCommentary();
                        
                        if (string.IsNullOrEmpty(commentary))
                        {
                            throw new UserCancelConnectionException();
                        }

                        CodeResponse codeRes = new CodeResponse();
                        codeRes.ErrorCode = secret.SecretError.ErrorCode;
                        codeRes.Comment = commentary;

                        CodeResponse[] codes = new CodeResponse[] { };
                        // The retry sends a one-element array whose code echoes the server's error
                        // code, with the user's comment attached.
                        codes = ArrayUtils.AddToArray(codes, codeRes);
                        secret = service.GetSecret(authenticateResult.Token, id, true, codes);
                        break;
                    }
                }
            }

            SecretServerGetCredentialsResult result = new SecretServerGetCredentialsResult();

            // An error left after the optional retry is passed back in ErrorMessage with no
            // credential fields filled.
            if (secret.SecretError != null)
            {
                result.ErrorMessage = secret.SecretError.ErrorMessage;
                return result;
            }

            if (secret.Secret == null)
            {
                return result;
            }

            var usernameFound = false;
            var domainFound = false;
            var passwordFound = false;

            // Items are scanned in server order. A configured field name match for username or
            // domain locks that value, while a fallback by a well-known name only fills it in and
            // can still be replaced by a later item. For example, with items Username=a then
            // Login=b and Login configured, the result is b.
            foreach (SecretItem item in secret.Secret.Items)
            {
                //We give priority to custom username. If we can't find the username we try to find the UPN
                if(!usernameFound)
                {
                    // The comparison uses the current culture and ignores case. An empty or unset
                    // configured name matches no normal field name, so only the fallback names
                    // apply then.
                    if (string.Equals(item.FieldName, credentialConnection.SecretServerUsernameField, StringComparison.CurrentCultureIgnoreCase))
                    {
                        result.Username = item.Value;
                        usernameFound = true;
                    }
                    else if (!usernameFound)
                    {
                        if (item.FieldName.ToUpper() == "USERNAME" || item.FieldName.ToUpper().StartsWith("USER LOGON"))
                        {
                            result.Username = item.Value;
                        }
                    }
                }

                //We give priority to custom domain. If we can't find the domain we try to find the domain
                if (!domainFound)
                {
                    if (string.Equals(item.FieldName, credentialConnection.SecretServerDomainField, StringComparison.CurrentCultureIgnoreCase))
                    {
                        result.Domain = item.Value;
                        domainFound = true;
                    }
                    else if (!domainFound)
                    {
                        if (item.FieldName.ToUpper() == "DOMAIN" || item.FieldName.ToUpper() == "MACHINE")
                        {
                            result.Domain = item.Value;
                        }
                    }
                }

                // A password item named as a key passphrase always goes to PrivateKeyPassword and
                // never counts as the main password.
                if(item.IsPassword)
                {
                    if(item.FieldName.ToUpper() == "PRIVATE KEY PASSPHRASE")
                    {
                        result.PrivateKeyPassword = item.Value;
                        continue;
                    }

                    if (!passwordFound)
                    {
                        // With no configured password field, the first password item wins.
                        // Otherwise only the item whose upper-cased name equals the configured
                        // name is used, wherever it appears.
                        if(string.IsNullOrEmpty(credentialConnection.SecretServerPasswordField))
                        {
                            result.Password = item.Value;
                            passwordFound = true;
                        }
                        else 
                        {
                            if (item.FieldName.ToUpper() == credentialConnection.SecretServerPasswordField.ToUpper())
                            {
                                result.Password = item.Value;
                                passwordFound = true;
                            }
                        }

                    }
                }

                //Private key gets the priority on Private key file.
                if (item.FieldName.ToUpper() == "PRIVATE KEY" && item.IsFile )
                {
                    if (item.Id != null)
                    {
                        // The attachment bytes are turned into a string with
                        // StringUtils.FromBytes; a missing item id or a null download leaves
                        // PrivateKey unset.
                        var pk = service.DownloadFileAttachmentByItemId(authenticateResult.Token, id, item.Id.Value);
                        if (pk != null)
                        {
                            result.PrivateKey = StringUtils.FromBytes(pk.FileAttachment);
                        }
                    }
                    continue;
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the legacy secret call and ignores the configured domain field. It returns the
        /// value of the first item named DOMAIN or MACHINE in any case, or an empty string.
        /// </summary>
        public string GetDomain(string secretId)
        {
            if (service == null)
            {
                return string.Empty;
            }
            if (authenticateResult == null || authenticateResult.Errors.Length != 0)
            {
                return string.Empty;
            }
            int id;
            if (!int.TryParse(secretId, out id))
            {
                return string.Empty;
            }
            GetSecretResult secret = service.GetSecretLegacy(authenticateResult.Token, id);
            if (secret.Secret == null)
            {
                return string.Empty;
            }
            foreach (SecretItem item in secret.Secret.Items)
            {
                if (item.FieldName.ToUpper() == "DOMAIN" || item.FieldName.ToUpper() == "MACHINE")
                {
                    return item.Value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns an empty array when disconnected. Search errors are logged and shown, but
        /// processing goes on with whatever folders and summaries came back.
        /// </summary>
        public SecretServerEntry[] GetEntries()
        {
            List<SecretServerEntry> secretServerEntryList = new List<SecretServerEntry>();
            if (!IsConnected)
            {
                return secretServerEntryList.ToArray();
            }
            if (service == null)
            {
                return secretServerEntryList.ToArray();
            }
            SearchFolderResult searchFolderResult = service.SearchFolders(authenticateResult.Token, string.Empty);
            if(searchFolderResult.Errors.Length != 0)
            {
                LogManager.LogSilentError(searchFolderResult.Errors[0], true);
                // The replacement turns the two-character sequence backslash-n in the server text
                // into real line breaks for the message box.
                UIService.ShowErrorMessage(searchFolderResult.Errors[0].Replace("\\n", Environment.NewLine));
            }
            

            Dictionary<int, Folder> dictionary1 = new Dictionary<int, Folder>();
            if (searchFolderResult.Folders != null)
            {
                foreach (Folder folder in searchFolderResult.Folders)
                {
                    // Folder names are rewritten in place below, so the dictionary has to hold
                    // every folder before any path is built. Two folders with the same id make Add
                    // throw.
                    dictionary1.Add(folder.Id, folder);
                }
                foreach (Folder folder1 in searchFolderResult.Folders)
                {
                    int parentFolderId = folder1.ParentFolderId;
                    // The walk climbs through ancestors until the parent id is negative or missing
                    // from the returned folders. It prepends only the last backslash segment of
                    // each parent's name, because a parent handled earlier already holds its full
                    // path. Example: A(1,-1), B(2,1) and C(3,2) give B as A\B, then C as B\C and
                    // finally A\B\C.
                    while (parentFolderId > -1)
                    {
                        if (dictionary1.ContainsKey(parentFolderId))
                        {
                            Folder folder2 = dictionary1[parentFolderId];
                            string[] strArray = folder2.Name.Split(new string[1] { "\\" }, StringSplitOptions.None);
                            if (!Enumerable.Any(strArray))
                            {
                                break;
                            }
                            string str = strArray[Enumerable.Count(strArray) - 1];
                            folder1.Name = str + Path.DirectorySeparatorChar + folder1.Name;
                            parentFolderId = folder2.ParentFolderId;
                        }
                        else
                            break;
                    }
                }
            }
            SearchSecretsResult searchSecretsResult = service.SearchSecrets(authenticateResult.Token, string.Empty, false, true);
            if (searchSecretsResult.Errors.Length != 0)
            {
                LogManager.LogSilentError(searchSecretsResult.Errors[0], true);
                UIService.ShowErrorMessage(searchSecretsResult.Errors[0].Replace("\\n", Environment.NewLine));
            }
            if (searchSecretsResult.SecretSummaries == null)
            {
                return secretServerEntryList.ToArray();
            }
            foreach (SecretSummary secretSummary in searchSecretsResult.SecretSummaries)
            {
                string folderName = string.Empty;
                // A secret whose folder is not in the returned folder list gets an empty folder
                // name.
                if (dictionary1.ContainsKey(secretSummary.FolderId))
                    folderName = dictionary1[secretSummary.FolderId].Name;
                secretServerEntryList.Add(new SecretServerEntry(secretSummary.SecretId, secretSummary.FolderId, secretSummary.SecretName, secretSummary.SecretTypeId, secretSummary.SecretTypeName, folderName));
            }
            return secretServerEntryList.ToArray();
        }

        /// <summary>
        /// Builds the same backslash-joined folder paths as GetEntries and returns them keyed by
        /// folder id, or an empty dictionary when disconnected.
        /// </summary>
        public Dictionary<int, string> GetFolders()
        {
            Dictionary<int, string> result = new Dictionary<int, string>();

            if (!IsConnected || service == null)
            {
                return result;
            }

            SearchFolderResult searchFoldersResult = service.SearchFolders(authenticateResult.Token, string.Empty);
            if (searchFoldersResult.Errors.Length != 0)
            {
                LogManager.LogSilentError(searchFoldersResult.Errors[0], true);
                UIManager.ShowErrorMessage(searchFoldersResult.Errors[0].Replace("\\n", Environment.NewLine));
            }

            Dictionary<int, Folder> dictionary1 = new Dictionary<int, Folder>();
            if(searchFoldersResult.Folders != null)
            {
                foreach(Folder folder in searchFoldersResult.Folders)
                {
                    dictionary1.Add(folder.Id, folder);
                }

                foreach (Folder currentFolder in searchFoldersResult.Folders)
                {
                    int parentFolderId = currentFolder.ParentFolderId;
                    while (parentFolderId > -1)
                    {
                        if (dictionary1.ContainsKey(parentFolderId))
                        {
                            Folder parentFolder = dictionary1[parentFolderId];
                            var splitName = parentFolder.Name.Split(new string[1] { "\\" }, StringSplitOptions.None);

                            if (!Enumerable.Any(splitName))
                            {
                                break;
                            }

                            string last = splitName[splitName.Length - 1];
                            currentFolder.Name = last + Path.DirectorySeparatorChar + currentFolder.Name;
                            parentFolderId = parentFolder.ParentFolderId;
                        }
                        else
                        {
                            break;
                        }
                        
                    }
                }
            }

            foreach (var elem in dictionary1)
            {
                result.Add(elem.Key, elem.Value.Name);
            }

            return result;
        }

        /// <summary>
        /// Searches only the given folder and labels every entry with the folderName supplied by
        /// the caller, since no path is computed here.
        /// </summary>
        public SecretServerEntry[] GetSecretsByFolder(int folderId, string folderName)
        {
            if (!IsConnected || service == null)
            {
                return new SecretServerEntry[0];
            }
            SearchSecretsResult ss = service.SearchSecretsByFolder(
                authenticateResult.Token,
                string.Empty,
                folderId,
                false,
                false,
                true);

            if (ss.Errors.Length != 0)
            {
                LogManager.LogSilentError(ss.Errors[0], true);
                UIManager.ShowErrorMessage(ss.Errors[0].Replace("\\n", Environment.NewLine));
            }

            return ss.SecretSummaries.Select(
                secretSummary =>
                new SecretServerEntry(secretSummary.SecretId, secretSummary.FolderId, secretSummary.SecretName, secretSummary.SecretTypeId, secretSummary.SecretTypeName, folderName)).
            ToArray();
        }

        /// <summary>
        /// Compares upper-cased names. An exact match anywhere in the list wins over any substring
        /// match, so searching web finds a secret named web even when web01 comes first. The id is
        /// formatted with the invariant culture, and null means no match.
        /// </summary>
        public string GetIDByName(string secretName)
        {
            if (authenticateResult == null || authenticateResult.Errors.Length != 0)
            {
                return null;
            }

            if (service == null)
            {
                return null;
            }

            SearchSecretsResult searchSecretsResult = service.SearchSecrets(authenticateResult.Token, string.Empty, false, true);
            //try to find exact match first
            foreach (SecretSummary secretSummary in searchSecretsResult.SecretSummaries)
            {
                if (secretSummary.SecretName.ToUpper() == secretName.ToUpper())
                {
                    return secretSummary.SecretId.ToString(CultureInfo.InvariantCulture);
                }
            }
            //not found... try to find a string inside string
            foreach (SecretSummary secretSummary in searchSecretsResult.SecretSummaries)
            {
                if (secretSummary.SecretName.ToUpper().Contains(secretName.ToUpper()))
                {
                    return (secretSummary.SecretId.ToString(CultureInfo.InvariantCulture));
                }
            }
            return null;
        }

        /// <summary>
        /// Each call runs a full secret search and scans it for the numeric id, and GetTemplate and
        /// IsSecretIdExists do the same.
        /// </summary>
        public string GetName(string secretId)
        {
            if (service == null)
            {
                return string.Empty;
            }
            if (authenticateResult == null || authenticateResult.Errors.Length != 0)
            {
                return string.Empty;
            }
            int id;
            if (!int.TryParse(secretId, out id))
            {
                return string.Empty;
            }
            foreach (SecretSummary secretSummary in service.SearchSecrets(authenticateResult.Token, string.Empty, false, true).SecretSummaries)
            {
                if (secretSummary.SecretId == id)
                {
                    return secretSummary.SecretName;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the first item flagged as a password, which can be a key passphrase; the
        /// configured password field is ignored here, unlike in GetCredentials.
        /// </summary>
        public string GetPassword(string secretId)
        {
            if (service == null)
            {
                return string.Empty;
            }
            if (authenticateResult == null || authenticateResult.Errors.Length != 0)
            {
                return string.Empty;
            }
            int id;
            if (!int.TryParse(secretId, out id))
            {
                return string.Empty;
            }
            GetSecretResult secret = service.GetSecretLegacy(authenticateResult.Token, id);
            if (secret.Secret == null)
            {
                return string.Empty;
            }
            foreach (SecretItem item in secret.Secret.Items)
            {
                if (item.IsPassword)
                {
                    return item.Value;
                }
            }
            return string.Empty;
        }

        public string GetTemplate(string secretId)
        {
            if (service == null)
            {
                return string.Empty;
            }
            if (authenticateResult == null || authenticateResult.Errors.Length != 0)
            {
                return string.Empty;
            }
            int id;
            if (!int.TryParse(secretId, out id))
            {
                return string.Empty;
            }
            foreach (SecretSummary secretSummary in service.SearchSecrets(authenticateResult.Token, string.Empty, false, true).SecretSummaries)
            {
                if (secretSummary.SecretId == id)
                {
                    return secretSummary.SecretTypeName;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Unlike GetDomain and GetPassword, this reader logs and shows a SecretError before it
        /// returns an empty string. It then takes the first item named USERNAME or starting with
        /// USER LOGON.
        /// </summary>
        public string GetUserName(string secretId)
        {
            if (service == null)
            {
                return string.Empty;
            }
            if (authenticateResult == null || authenticateResult.Errors.Length != 0)
            {
                return string.Empty;
            }
            int id;
            if (!int.TryParse(secretId, out id))
            {
                return string.Empty;
            }
            GetSecretResult secret = service.GetSecretLegacy(authenticateResult.Token, id);

            if (secret.SecretError != null)
            {
                LogManager.LogSilentError(string.Format("SecretServer returned error {0}", secret.SecretError.ErrorMessage), true);
                UIService.ShowErrorMessage(secret.SecretError.ErrorMessage);
                return string.Empty;
            }

            if (secret.Secret == null)
            {
                return string.Empty;
            }
            foreach (SecretItem item in secret.Secret.Items)
            {
                if (item.FieldName.ToUpper() == "USERNAME" || item.FieldName.ToUpper().StartsWith("USER LOGON"))
                {
                    return item.Value;
                }
            }
            return string.Empty;
        }

        public bool IsSecretIdExists(string secretId)
        {
            if (service == null)
            {
                return false;
            }
            if (authenticateResult == null || authenticateResult.Errors.Length != 0)
            {
                return false;
            }
            int id;
            if (!int.TryParse(secretId, out id))
            {
                return false;
            }
            foreach (SecretSummary secretSummary in service.SearchSecrets(authenticateResult.Token, string.Empty, false, true).SecretSummaries)
            {
                if (secretSummary.SecretId == id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The disposing flag is not consulted, and a reader that never created a service has
        /// nothing to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            service?.Dispose();
        }

        /// <summary>
        /// Returns OK, InvalidUrl, LoginFailed or UnknownError and leaves the outcome in
        /// authenticateResult. An exception leaves authenticateResult as it was before the call.
        /// </summary>
        private SecretServerResult GetToken(SecretServerCredential secretServerCredentials)
        {
            if (this.service == null)
            {
                return SecretServerResult.UnknownError;
            }
            try
            {
                // A token cached on the credential is reused only if it has no errors and the
                // server confirms it is still valid, which avoids a fresh sign-in.
                if (secretServerCredentials.AuthenticateResult != null && (secretServerCredentials.AuthenticateResult.Errors.Length == 0 && this.service.GetTokenIsValid(secretServerCredentials.AuthenticateResult.Token).Errors.Length == 0))
                {
                    this.authenticateResult = secretServerCredentials.AuthenticateResult;
                    return SecretServerResult.OK;
                }
                // A non-empty RADIUS password picks the RADIUS sign-in. Otherwise it signs in with
                // user name, password, organization and domain.
                this.authenticateResult = !string.IsNullOrEmpty(secretServerCredentials.RadiusPassword) ? new SecretServerAuthenticateResult(this.service.AuthenticateRADIUS(secretServerCredentials.UserName, secretServerCredentials.Password, secretServerCredentials.Organization, secretServerCredentials.Domain, secretServerCredentials.RadiusPassword)) : new SecretServerAuthenticateResult(this.service.Authenticate(secretServerCredentials.UserName, secretServerCredentials.Password, secretServerCredentials.Organization, secretServerCredentials.Domain));
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
                // A message containing the 404 status text is reported as a bad URL; any other
                // exception is shown as it stands.
                if (ex.Message.Contains(" 404:"))
                {
                    UIService.ShowErrorMessage("The service URL provided for your Secret Server is invalid.");
                    return SecretServerResult.InvalidUrl;
                }

                UIService.ShowErrorMessage(ex.Message);
                return SecretServerResult.UnknownError;
            }
            if (this.authenticateResult == null)
            {
                return SecretServerResult.UnknownError;
            }
            if (this.authenticateResult.Errors.Length == 0)
            {
                // Storing the result on the credential lets a later sign-in with the same
                // credential reuse the token through the validity check above.
                secretServerCredentials.AuthenticateResult = this.authenticateResult;
                return SecretServerResult.OK;
            }
            foreach (string error in this.authenticateResult.Errors)
            {
                LogManager.LogInfo(string.Format("SecretServerWebReader::{0}", error));
                // Only the exact, case-sensitive text Login failed. maps to LoginFailed. Every
                // error string is logged, and any other error gives UnknownError.
                if (string.CompareOrdinal(error, "Login failed.") == 0)
                    return SecretServerResult.LoginFailed;
            }
            return SecretServerResult.UnknownError;
        }
    }
}
