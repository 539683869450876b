/*
 * Reads credentials and the secret and folder catalog from a Secret Server SOAP web service using
 * Windows integrated authentication. The constructor creates the service proxy only for URLs
 * containing "sswinauthwebservice"; otherwise the reader stays disconnected and every lookup
 * returns null, an empty string, an empty collection or false. Most lookups follow one pattern:
 * call the service inside a do-while loop and pass the reply's errors to ValidateResult. When that
 * reports a required two-factor code and ValidateTwoFactorCode accepts one, the same call is
 * repeated. Folder paths are built by walking ParentFolderId chains through an Id-keyed
 * dictionary. Close and Dispose both dispose the proxy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.SSWinAuthWebService101;

namespace Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer
{
    public class SecretServerWinAuthReader101 : ISecretServerAdapter, IDisposable
    {
        private const string LogSourceName = "SecretServerWinAuthReader101";

        /// <summary>
        /// Starts true and is set false only in the constructor; being readonly, it cannot change
        /// after construction.
        /// </summary>
        private readonly bool connected = true;
        private readonly CredentialsConnection credentialConnection;
        /// <summary>
        /// Stays null when the URL is rejected, which is why each method checks both this field and
        /// connected.
        /// </summary>
        private readonly Daldevel.RemoteDesktopManager.SSWinAuthWebService101.SSWinAuthWebService service;

        public SecretServerWinAuthReader101(CredentialsConnection credentialConnection)
        {
            this.credentialConnection = credentialConnection;

            // ToLower makes the check case-insensitive. A null SecretServerWebUrl throws here.
            if (!credentialConnection.SecretServerWebUrl.ToLower().Contains("sswinauthwebservice"))
            {
                this.connected = false;
                // Returning here skips creating the proxy, so the reader is permanently
                // disconnected.
                return;
            }

            service = new Daldevel.RemoteDesktopManager.SSWinAuthWebService101.SSWinAuthWebService();
            service.Url = credentialConnection.SecretServerWebUrl;
            // Authenticates as the current Windows logon through DefaultNetworkCredentials; no
            // username or password from the connection is sent.
            service.Credentials = CredentialCache.DefaultNetworkCredentials;
        }

        public bool IsConnected => connected;        

        public void Close()
        {
            this.Dispose(true);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Returns null when disconnected, when secretId is not an integer (for example "abc"), or
        /// when the reply has no secret. It returns a result carrying only ErrorMessage when the
        /// call throws or replies null.
        /// </summary>
        public SecretServerGetCredentialsResult GetCredentials(string secretId)
        {
            if (service == null || !connected)
            {
                return null;
            }

            if (!int.TryParse(secretId, out int secretIdInt))
            {
                return null;
            }

            SecretServerGetCredentialsResult result = new SecretServerGetCredentialsResult();

            GetSecretResult retGetSecret;
            // Repeats GetSecretLegacy only while ValidateResult reports TwoFactorCodeRequired and
            // a code is validated. If no code is validated, the loop ends with the last reply,
            // whose Secret is then checked below.
            do
            {
                try
                {
                    retGetSecret = this.service.GetSecretLegacy(secretIdInt);
                }
                catch (Exception ex)
                {
                    result.ErrorMessage = SecretServerBusinessLogic.GetSecretServerExceptionMessage(ex);
                    return result; //If this happens, the web service is inoperable
                }

                if (retGetSecret == null)
                {
                    result.ErrorMessage = "SecretServerWinAuthReader.GetEntries(), unable to retrieve folders.";
                    return result;
                }
            } while (SecretServerBusinessLogic.ValidateResult(retGetSecret.Errors, SecretServerWinAuthReader101.LogSourceName) == SecretServerResult.TwoFactorCodeRequired
            && this.ValidateTwoFactorCode());

            if (retGetSecret.Secret == null)
            {
                return null;
            }

            // A flag is set only by a match on the configured field name, which then stops later
            // overwrites. Fallback names assign without setting the flag, so a later item can
            // replace them. For example, an item "Username"="a" followed by a configured
            // "Login"="b" ends with Username "b".
            bool foundUsername = false, foundDomain = false, foundPassword = false;
            foreach (var item in retGetSecret.Secret.Items)
            {
                if (!foundUsername)
                {
                    if (string.Equals(item.FieldName, this.credentialConnection.SecretServerUsernameField, StringComparison.CurrentCultureIgnoreCase))
                    {
                        result.Username = item.Value;
                        foundUsername = true;
                    }
                    else if (!foundUsername )
                    {   
                        //SecretServer return Username or "User Logon(xxx)"
                        if( item.FieldName.ToUpper() == "USERNAME" || item.FieldName.ToUpper().StartsWith("USER LOGON"))
                        {
                            result.Username = item.Value;
                        }
                    }
                }

                // Same scheme as the username: a configured-name match is final, while "DOMAIN" or
                // "MACHINE" only fill in until something else overwrites them.
                if (!foundDomain)
                {
                    if (string.Equals(item.FieldName, this.credentialConnection.SecretServerDomainField, StringComparison.CurrentCultureIgnoreCase))
                    {
                        result.Domain = item.Value;
                        foundDomain = true;
                    }
                    else if (!foundDomain)
                    {   
                        //SecretServer return Domain or Machine
                        if( item.FieldName.ToUpper() == "DOMAIN" || item.FieldName.ToUpper() == "MACHINE")
                        {
                            result.Domain = item.Value;
                        }
                    }
                }

                // With no password field configured, the first password-flagged item wins.
                // Otherwise the password item must match the configured name, compared in upper
                // case.
                if ( item.IsPassword && !foundPassword)
                {
                    if(string.IsNullOrEmpty(this.credentialConnection.SecretServerPasswordField) || item.FieldName.ToUpper() == this.credentialConnection.SecretServerPasswordField.ToUpper())
                    {
                        result.Password = item.Value;
                        foundPassword = true;
                    }
                }
            }

            // Fields stay unset when no item matched them.
            return result;
        }

        /// <summary>
        /// Unlike GetCredentials, this ignores the configured domain field and returns the first
        /// item named "DOMAIN" or "MACHINE", compared in upper case.
        /// </summary>
        public string GetDomain(string secretId)
        {
            if (service == null || !connected)
            {
                return string.Empty;
            }

            if (!int.TryParse(secretId, out int secretIdInt))
            {
                return string.Empty;
            }

            // Starts as null because the catch below does not return: a first call that throws
            // reaches the null check and returns an empty string.
            GetSecretResult retGetSecret = null;

            do
            {
                try
                {
                    retGetSecret = this.service.GetSecretLegacy(secretIdInt);
                }
                catch (Exception ex) { SecretServerBusinessLogic.HandleSecretServerException(ex); }

                if (retGetSecret == null)
                {
                    LogManager.LogSilentError("SecretServerWinAuthReader.SearchSecrets, unable to retrieve folders.");
                    return string.Empty;
                }

            } while (SecretServerBusinessLogic.ValidateResult(retGetSecret.Errors, SecretServerWinAuthReader101.LogSourceName) == SecretServerResult.TwoFactorCodeRequired
                     && this.ValidateTwoFactorCode());

            if (retGetSecret.Secret == null)
            {
                return string.Empty;
            }

            foreach (var item in retGetSecret.Secret.Items)
            {
                if (item.FieldName.ToUpper() == "DOMAIN" || item.FieldName.ToUpper() == "MACHINE")
                {
                    return item.Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds the full secret list, each entry tagged with its folder path. It loads folders,
        /// expands their names into paths, then searches all secrets and joins them to folders by
        /// FolderId. Any failure returns what has been collected so far, which is an empty array at
        /// each exit before the final loop.
        /// </summary>
        public SecretServerEntry[] GetEntries()
        {
            List<SecretServerEntry> ret = new List<SecretServerEntry>();

            if (service == null || !connected)
            {
                return ret.ToArray();
            }

            SearchFolderResult folders;
            do
            {
                try
                {
                    folders = this.service.SearchFolders(string.Empty);
                }
                catch (Exception ex)
                {
                    SecretServerBusinessLogic.HandleSecretServerException(ex);
                    return ret.ToArray();
                }

                if (folders == null)
                {
                    LogManager.LogSilentError("SecretServerWinAuthReader.GetEntries(), unable to retrieve folders.");
                    return ret.ToArray();
                }
            } while (SecretServerBusinessLogic.ValidateResult(folders.Errors, SecretServerWinAuthReader101.LogSourceName) == SecretServerResult.TwoFactorCodeRequired
                     && this.ValidateTwoFactorCode());

            // Errors left after the two-factor loop are treated as fatal. The first one is logged
            // and shown with each literal backslash-n sequence turned into a real line break.
            if (folders.Errors != null && folders.Errors.Length > 0)
            {
                LogManager.LogSilentError(folders.Errors[0]);
                UIService.ShowErrorMessage(folders.Errors[0].Replace("\\n", Environment.NewLine));
                return ret.ToArray();
            }

            if (folders.Folders == null)
            {
                LogManager.LogSilentError("SecretServerWinAuthReader.GetEntries(), folders.Folders is null.");
                return ret.ToArray();
            }

            // Folder ids must be unique; a duplicate Id makes Dictionary.Add throw.
            var dicFolder = new Dictionary<int, Folder>();
            foreach (var folder in folders.Folders)
            {
                dicFolder.Add(folder.Id, folder);
            }

            // Each folder's Name is replaced in place by the ancestors' names joined with the
            // platform separator. The walk up stops at a negative parent id or at an id missing
            // from the dictionary.
            foreach (var folder in folders.Folders)
            {
                var parentId = folder.ParentFolderId;
                while (parentId > -1)
                {
                    if (dicFolder.ContainsKey(parentId))
                    {
                        var parentFolder = dicFolder[parentId];
                        folder.Name = parentFolder.Name + Path.DirectorySeparatorChar + folder.Name;
                        parentId = parentFolder.ParentFolderId;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // Starts as null because the catch does not return: an exception is handled and then
            // ends the method at the null check.
            SearchSecretsResult secrets = null;
            do
            {
                try
                {
                    secrets = service.SearchSecrets(string.Empty, false, true);
                }
                catch (Exception ex)
                {
                    SecretServerBusinessLogic.HandleSecretServerException(ex);
                }

                if (secrets == null)
                {
                    LogManager.LogSilentError("SecretServerWinAuthReader.SearchSecrets, unable to retrieve folders.");
                    return ret.ToArray();
                }

            } while (SecretServerBusinessLogic.ValidateResult(secrets.Errors, SecretServerWinAuthReader101.LogSourceName) == SecretServerResult.TwoFactorCodeRequired
                     && this.ValidateTwoFactorCode());

            if (secrets.SecretSummaries == null)
            {
                LogManager.LogSilentError("SecretServerWinAuthReader.GetEntries(), secrets.SecretSummaries is null.");
                return ret.ToArray();
            }

            foreach (var secret in secrets.SecretSummaries)
            {
                string folderName = string.Empty;
                // Secrets whose FolderId is not among the loaded folders get an empty folder name.
                if (dicFolder.ContainsKey(secret.FolderId))
                {
                    folderName = dicFolder[secret.FolderId].Name;
                }

                ret.Add(new SecretServerEntry(secret.SecretId, secret.FolderId, secret.SecretName, secret.SecretTypeId, secret.SecretTypeName, folderName));
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Maps folder Id to a path-style name. There is no try/catch and no two-factor retry, so
        /// an exception from SearchFolders reaches the caller. Unlike GetEntries, errors are shown
        /// but any folders returned are still processed.
        /// </summary>
        public Dictionary<int, string> GetFolders()
        {
            var folders = new Dictionary<int, string>();

            if (!IsConnected || service == null)
            {
                return folders;
            }

            var wsFolders = service.SearchFolders(string.Empty);

            if (wsFolders.Errors.Length > 0)
            {
                LogManager.LogSilentError(wsFolders.Errors[0]);
                UIManager.ShowErrorMessage(wsFolders.Errors[0].Replace("\\n", Environment.NewLine));
            }

            var dicFolder = new Dictionary<int, Folder>();
            if (wsFolders.Folders != null)
            {
                foreach (var folder in wsFolders.Folders)
                {
                    dicFolder.Add(folder.Id, folder);
                }

                foreach (var folder in wsFolders.Folders)
                {
                    var parentId = folder.ParentFolderId;
                    while (parentId > -1)
                    {
                        if (dicFolder.ContainsKey(parentId))
                        {
                            var parentFolder = dicFolder[parentId];
                            // Only the parent's last backslash segment is used, so a parent
                            // already renamed earlier in the loop adds just its own name. With A
                            // (1, root), B (2, parent 1) and C (3, parent 2) in that order, B
                            // becomes "A\B". C then takes "B" from "A\B" and then "A", giving
                            // "A\B\C".
                            var splits = parentFolder.Name.Split(new[] { @"\" }, StringSplitOptions.None);
                            if (!splits.Any())
                            {
                                break;
                            }

                            var parentName = splits[splits.Length - 1];
                            folder.Name = parentName + Path.DirectorySeparatorChar + folder.Name;
                            parentId = parentFolder.ParentFolderId;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            foreach (var folder in dicFolder)
            {
                folders.Add(folder.Key, folder.Value.Name);
            }

            return folders;
        }

        /// <summary>
        /// Makes a single call with no two-factor retry and no exception handling. Errors are
        /// shown, but the summaries are still mapped, and every entry is tagged with the folderName
        /// passed in rather than a looked-up one.
        /// </summary>
        public SecretServerEntry[] GetSecretsByFolder(int folderId, string folderName)
        {
            if (!IsConnected || service == null)
            {
                return new SecretServerEntry[] { };
            }

            var result = service.SearchSecretsByFolder(string.Empty, folderId, false, false, true);

            if (result.Errors.Length > 0)
            {
                LogManager.LogSilentError(result.Errors[0]);
                UIManager.ShowErrorMessage(result.Errors[0].Replace("\\n", Environment.NewLine));
            }

            return result.SecretSummaries.Select(secretSummary => (new SecretServerEntry(secretSummary.SecretId, secretSummary.FolderId, secretSummary.SecretName, secretSummary.SecretTypeId, secretSummary.SecretTypeName, folderName))).ToArray();
        }

        /// <summary>
        /// Returns null when disconnected or when nothing matches, but an empty string when the
        /// search reply is null.
        /// </summary>
        public string GetIDByName(string secretName)
        {
            if (service == null || !connected)
            {
                return null;
            }

            SearchSecretsResult retSearchSecrets = null;

            do
            {
                try
                {
                    retSearchSecrets = this.service.SearchSecretsLegacy(string.Empty);
                }
                catch (Exception ex) { SecretServerBusinessLogic.HandleSecretServerException(ex); }

                if (retSearchSecrets == null)
                {
                    LogManager.LogSilentError("SecretServerWinAuthReader.SearchSecrets, unable to retrieve folders.");
                    return string.Empty;
                }

            } while (SecretServerBusinessLogic.ValidateResult(retSearchSecrets.Errors, SecretServerWinAuthReader101.LogSourceName) == SecretServerResult.TwoFactorCodeRequired
                     && this.ValidateTwoFactorCode());

            // An exact match, ignoring case, is tried over all summaries before any substring
            // match. So with "Webmail" listed before "web", searching for "web" returns the id of
            // "web".
            foreach (var secretSummary in retSearchSecrets.SecretSummaries)
            {
                if (string.Equals(secretSummary.SecretName, secretName, StringComparison.CurrentCultureIgnoreCase))
                {
                    return secretSummary.SecretId.ToString();
                }
            }

            // Substring pass, compared in upper case; the first summary containing secretName
            // wins. secretName must be non-null here.
            foreach (var secretSummary in retSearchSecrets.SecretSummaries)
            {
                if (secretSummary.SecretName.ToUpper().Contains(secretName.ToUpper()))
                {
                    return secretSummary.SecretId.ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// Fetches every secret summary with SearchSecretsLegacy and scans for the numeric id.
        /// GetTemplate and IsSecretIdExists do the same, so each call costs one full search.
        /// </summary>
        public string GetName(string secretId)
        {
            if (service == null || !connected)
            {
                return string.Empty;
            }

            if (!int.TryParse(secretId, out int secretIdInt))
            {
                return string.Empty;
            }

            SearchSecretsResult retSearchSecrets;
            do
            {
                try
                {
                    retSearchSecrets = this.service.SearchSecretsLegacy(string.Empty);
                }
                catch (Exception ex)
                {
                    SecretServerBusinessLogic.HandleSecretServerException(ex);
                    return string.Empty;
                }

                if (retSearchSecrets == null)
                {
                    LogManager.LogSilentError("SecretServerWinAuthReader.GetEntries(), unable to retrieve folders.");
                    return string.Empty;
                }
            } while (SecretServerBusinessLogic.ValidateResult(retSearchSecrets.Errors, SecretServerWinAuthReader101.LogSourceName) == SecretServerResult.TwoFactorCodeRequired
                     && this.ValidateTwoFactorCode());

            foreach (var secretSummary in retSearchSecrets.SecretSummaries)
            {
                if (secretSummary.SecretId == secretIdInt)
                {
                    return secretSummary.SecretName;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Ignores the configured password field and returns the value of the first item flagged as
        /// a password.
        /// </summary>
        public string GetPassword(string secretId)
        {
            if (service == null || !connected)
            {
                return string.Empty;
            }

            if (!int.TryParse(secretId, out int secretIdInt))
            {
                return string.Empty;
            }

            GetSecretResult retGetSecret;
            do
            {
                try
                {
                    retGetSecret = this.service.GetSecretLegacy(secretIdInt);
                }
                catch (Exception ex)
                {
                    SecretServerBusinessLogic.HandleSecretServerException(ex);
                    return string.Empty;
                }

                if (retGetSecret == null)
                {
                    LogManager.LogSilentError("SecretServerWinAuthReader.GetEntries(), unable to retrieve folders.");
                    return string.Empty;
                }
            } while (SecretServerBusinessLogic.ValidateResult(retGetSecret.Errors, SecretServerWinAuthReader101.LogSourceName) == SecretServerResult.TwoFactorCodeRequired
                     && this.ValidateTwoFactorCode());

            if (retGetSecret.Secret == null)
            {
                return string.Empty;
            }

            foreach (var item in retGetSecret.Secret.Items)
            {
                if (item.IsPassword)
                {
                    return item.Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the secret's type name, found by a full search over all summaries.
        /// </summary>
        public string GetTemplate(string secretId)
        {
            if (service == null || !connected)
            {
                return string.Empty;
            }

            if (!int.TryParse(secretId, out int secretIdInt))
            {
                return string.Empty;
            }

            SearchSecretsResult retSearchSecrets;
            do
            {
                try
                {
                    retSearchSecrets = this.service.SearchSecretsLegacy(string.Empty);
                }
                catch (Exception ex)
                {
                    SecretServerBusinessLogic.HandleSecretServerException(ex);
                    return string.Empty;
                }

                if (retSearchSecrets == null)
                {
                    LogManager.LogSilentError("SecretServerWinAuthReader.GetEntries(), unable to retrieve folders.");
                    return string.Empty;
                }
            } while (SecretServerBusinessLogic.ValidateResult(retSearchSecrets.Errors, SecretServerWinAuthReader101.LogSourceName) == SecretServerResult.TwoFactorCodeRequired
                     && this.ValidateTwoFactorCode());

            foreach (var secretSummary in retSearchSecrets.SecretSummaries)
            {
                if (secretSummary.SecretId == secretIdInt)
                {
                    return secretSummary.SecretTypeName;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Ignores the configured username field and returns the first item named "USERNAME" or
        /// starting with "USER LOGON", compared in upper case.
        /// </summary>
        public string GetUserName(string secretId)
        {
            if (service == null || !connected)
            {
                return string.Empty;
            }

            if (!int.TryParse(secretId, out int secretIdInt))
            {
                return string.Empty;
            }

            GetSecretResult retGetSecret;

            do
            {
                try
                {
                    retGetSecret = this.service.GetSecretLegacy(secretIdInt);
                }
                catch (Exception ex)
                {
                    SecretServerBusinessLogic.HandleSecretServerException(ex);
                    return string.Empty;
                }

                if (retGetSecret == null)
                {
                    LogManager.LogSilentError("SecretServerWinAuthReader.GetEntries(), unable to retrieve folders.");
                    return string.Empty;
                }
            } while (SecretServerBusinessLogic.ValidateResult(retGetSecret.Errors, SecretServerWinAuthReader101.LogSourceName) == SecretServerResult.TwoFactorCodeRequired
                     && this.ValidateTwoFactorCode());

            if (retGetSecret.Secret == null)
            {
                return string.Empty;
            }

            foreach (var item in retGetSecret.Secret.Items)
            {
                //SecretServer return Username or "User Logon(xxx)"
                if (item.FieldName.ToUpper() == "USERNAME" || item.FieldName.ToUpper().StartsWith("USER LOGON"))
                {
                    return item.Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns false on every failure path as well as when the id is not found.
        /// </summary>
        public bool IsSecretIdExists(string secretId)
        {
            if (service == null || !connected)
            {
                return false;
            }

            if (!int.TryParse(secretId, out int secretIdInt))
            {
                return false;
            }

            SearchSecretsResult retSearchSecrets;
            do
            {
                try
                {
                    retSearchSecrets = this.service.SearchSecretsLegacy(string.Empty);
                }
                catch (Exception ex)
                {
                    SecretServerBusinessLogic.HandleSecretServerException(ex);
                    return false;
                }

                if (retSearchSecrets == null)
                {
                    LogManager.LogSilentError("SecretServerWinAuthReader.GetEntries(), unable to retrieve folders.");
                    return false;
                }
            } while (SecretServerBusinessLogic.ValidateResult(retSearchSecrets.Errors, SecretServerWinAuthReader101.LogSourceName) == SecretServerResult.TwoFactorCodeRequired
                     && this.ValidateTwoFactorCode());

            foreach (var secretSummary in retSearchSecrets.SecretSummaries)
            {
                if (secretSummary.SecretId == secretIdInt)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps asking for codes as long as GetSecurityCode returns true. It returns true on the
        /// first Success, and false when GetSecurityCode returns false or the service call throws.
        /// </summary>
        public bool ValidateTwoFactorCode()
        {
            string securityCode;
            while (SecretServerBusinessLogic.GetSecurityCode(out securityCode))
            {
                WebServiceResult result;
                try
                {
                    result = this.service.ValidateTwoFactor(securityCode);
                }
                catch (Exception ex)
                {
                    SecretServerBusinessLogic.HandleSecretServerException(ex);
                    return false;
                }

                var retValidateTwoFactor = SecretServerBusinessLogic.ValidateResult(result.Errors, SecretServerWinAuthReader101.LogSourceName);
                if (retValidateTwoFactor == SecretServerResult.Success)
                {
                    return true;
                }

                // Only this result shows a message before asking again; any other non-success
                // result loops without one.
                if (retValidateTwoFactor == SecretServerResult.SecretServerSecurityCodeValidationFailed)
                {
                    UIService.ShowErrorMessage(MsgResources.SecretServerSecurityCodeValidationFailed);
                }
            }

            return false;
        }

        /// <summary>
        /// The disposing argument is not used; the null-conditional call covers a reader whose URL
        /// was rejected and so has no proxy.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            this.service?.Dispose();
        }
    }
}
