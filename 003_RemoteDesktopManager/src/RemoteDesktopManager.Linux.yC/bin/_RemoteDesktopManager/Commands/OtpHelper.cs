/*
 * Resolves where an entry's one-time password settings come from and turns them into a time-based
 * code. Generate(Connection) calls GetOTPInfo, which tries credential entries, VPN add-on
 * settings, web-style entries and finally the group inheritance chain through
 * GetInheritedOTPConnection and TryResolveConnectionOTPInfo. The resulting OTPInfo is either
 * prompted for or passed to the key-based Generate, which accepts a Base32 or Base64 key and
 * computes the code with OtpSharp. Failures travel as OTPResultStatus values that GetErrorMessage
 * turns into text. Several lookups may open selection or question dialogs and wait for the user.
 */
using System;
using System.Linq;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Text;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.AddOn;
using OtpSharp;

using Encoding = System.Text.Encoding;
using System.Windows.Forms;
using Daldevel.HubPersonal.Clients.Watchtower.Base32;
using Timer = System.Windows.Forms.Timer;
using Base32 = Daldevel.HubPersonal.Clients.Watchtower.Base32;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Static class whose only fields are the two Base32 constants below; entry data is read
    /// through the engine and manager classes on each call, so results follow the current data
    /// source and private vault contents.
    /// </summary>
    public static class OtpHelper
    {
        #region const

        /// <summary>
        /// The RFC 4648 Base32 alphabet of upper-case letters and the digits 2 to 7; ValidateBase32
        /// rejects a key with any other character once it is upper-cased and its trailing padding
        /// is removed.
        /// </summary>
        private const string BASE32_ENCODING_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";


        /// <summary>
        /// Padding that ValidateBase32 strips before checking characters; only trailing padding is
        /// removed, so an '=' inside the key still fails the check.
        /// </summary>
        private const char BASE32_PADDING_CHARACTER = '=';

        #endregion
        /// <summary>
        /// Shows the login-password dialog with the one-time password caption and returns what the
        /// user typed; Generate(Connection) treats a null or empty answer as a canceled prompt.
        /// </summary>
        private static string PromptForOneTimePassword()
        {
            return UIService.ShowLoginPassword(UIResources.gbOneTimePassword);
        }

        /// <summary>
        /// Opens the selection dialog with the given entries as the first list argument and the
        /// flag set used for data source lookups; a null return means nothing was chosen, which
        /// callers map to a cancel.
        /// </summary>
        private static Connection SelectCredential(Connection[] credentials)
        {
            return UIService.SelectCredential(credentials, null, null, false, false, true, true, false, false);
        }
        /// <summary>
        /// Same dialog as SelectCredential, but the entries go in the second list argument with a
        /// different flag set; used for private vault lists and also for the data source list in
        /// GetLinkedOTPEntry.
        /// </summary>
        private static Connection SelectUserVaultCredential(Connection[] credentials)
        {
            return UIService.SelectCredential(null, credentials, null, true, true, true, true, true, false);
        }

        /// <summary>
        /// Maps the code size enum to a digit count: EightDigit gives 8 and every other value,
        /// including unlisted ones, gives 6. GetIntFromOTPCodeSize returns the same mapping.
        /// </summary>
        public static int FromOTPCodeSize(OTPCodeSize codeSize)
        {
            switch (codeSize)
            {
                case OTPCodeSize.EightDigit:
                    return 8;
                case OTPCodeSize.SixDigit:
                default:
                    return 6;
            }
        }

        /// <summary>
        /// Returns the algorithm name as text; anything other than SHA256 or SHA512 falls back to
        /// "SHA1". The names match the strings ToOTPHashAlgorithm accepts, so the two convert back
        /// and forth.
        /// </summary>
        public static string FromOTPHashAlgorithm(OTPHashAlgorithm hashAlgorithm)
        {
            switch (hashAlgorithm)
            {
                case OTPHashAlgorithm.SHA256:
                    return "SHA256";
                case OTPHashAlgorithm.SHA512:
                    return "SHA512";
                case OTPHashAlgorithm.SHA1:
                default:
                    return "SHA1";
            }
        }

        /// <summary>
        /// Forwards every OTPInfo field to the key-based overload. A null OTPInfo gives the default
        /// result with OTPNotResolved instead of throwing. NeedsPrompt is not checked here, so
        /// prompt-only settings reach the key overload with no key and come back as KeyNotSet.
        /// </summary>
        public static OtpResult Generate(OTPInfo otpInfo)
        {
            if (otpInfo != null)
            {
                return Generate(otpInfo.Key, otpInfo.TimeStep, 
                    otpInfo.HashAlgorithm, otpInfo.CodeSize, otpInfo.QRCodeAccountName, otpInfo.QRCodeApplicationName);
            }
           
            return GetDefaultOtpResult(OTPResultStatus.OTPNotResolved);
        }

        /// <summary>
        /// Full path from an entry to a code: GetOTPInfo finds the settings, a prompt is shown if
        /// they ask for one, and otherwise the code is computed from the key. ignoreAddOns skips
        /// VPN add-on settings and requiresSessionSpecific demands an OTPTrue combine mode; both go
        /// straight to GetOTPInfo.
        /// </summary>
        public static OtpResult Generate(Connection connection, bool promptIfNeeded = true, bool ignoreAddOns = false,
            bool requiresSessionSpecific = false)
        {
            // Status stays null when settings were found; any other value except Success is
            // returned at once as a default result carrying that status.
            OTPInfo info = GetOTPInfo(connection, out var status, ignoreAddOns, requiresSessionSpecific);
            if (status.HasValue && status != OTPResultStatus.Success)
            {
                return GetDefaultOtpResult(status.Value);
            }

            // Reached when status stayed null but nothing was found, for example a VPN add-on
            // whose credential entry is missing or whose selection dialog was closed; this is
            // reported as OTPNotFound.
            if (info == null)
            {
                return GetDefaultOtpResult(OTPResultStatus.OTPNotFound);

            }

            // Prompt-only settings come from the Prompt source mode or from a VPN add-on whose OTP
            // source is not a credential entry. With promptIfNeeded false the prompt is skipped
            // and Generate(info) returns KeyNotSet, because such settings carry no key.
            if (info.NeedsPrompt && promptIfNeeded)
            {
                string oneTimePassword = PromptForOneTimePassword();
                if (!string.IsNullOrEmpty(oneTimePassword))
                {
                    // A typed code is returned as it stands with no remaining time, since nothing
                    // is known about its validity window; OTPInfo is left unset on this result.
                    return new OtpResult()
                    {
                        Code = oneTimePassword,
                        RemainingSeconds = 0,
                        Status = OTPResultStatus.Success
                    };
                }
                return GetDefaultOtpResult(OTPResultStatus.OTPPromptCanceled);

            }
            return Generate(info);
        }


        /// <summary>
        /// Computes a TOTP code from raw settings. Every result carries an OTPInfo rebuilt from the
        /// arguments, including failures. Status is KeyNotSet for an empty or unrecognised key,
        /// OTPNotResolved when decoding or OtpSharp throws, and Success otherwise.
        /// </summary>
        public static OtpResult Generate(string key, int step, OTPHashAlgorithm hashMode, OTPCodeSize codeSize, string accountName, string applicationName)
        {
            OtpResult result = new OtpResult();
            result.OTPInfo = new OTPInfo()
            {
                Key = key,
                TimeStep = step,
                HashAlgorithm = hashMode,
                CodeSize = codeSize,
                QRCodeAccountName = accountName,
                QRCodeApplicationName = applicationName
            };
            // An empty key never reaches the decoders; the code "0" with no remaining time matches
            // what GetDefaultOtpResult produces.
            if (string.IsNullOrEmpty(key))
            {
                result.Code = "0";
                result.RemainingSeconds = 0;
                result.Status = OTPResultStatus.KeyNotSet;
                return result;
            }
            try
            {
                // Starts at SHA-1 so an enum value outside the three cases still produces a code
                // rather than failing.
                var mode = OtpSharp.OtpHashMode.Sha1;
                switch (hashMode)
                {
                    case OTPHashAlgorithm.SHA1:
                        mode = OtpSharp.OtpHashMode.Sha1;
                        break;
                    case OTPHashAlgorithm.SHA256:
                        mode = OtpSharp.OtpHashMode.Sha256;
                        break;
                    case OTPHashAlgorithm.SHA512:
                        mode = OtpSharp.OtpHashMode.Sha512;
                        break;
                }

                // Same pattern for the digit count: any value other than the two listed sizes
                // keeps 6.
                var size = 6;
                switch (codeSize)
                {
                    case OTPCodeSize.SixDigit:
                        size = 6;
                        break;
                    case OTPCodeSize.EightDigit:
                        size = 8;
                        break;
                }

                OtpSharp.Totp totp = null;
                // Base32 is tried first, so a key valid in both encodings is read as Base32:
                // "ABCD" uses only Base32 characters and is also well-formed Base64, and it goes
                // to the Base32 decoder. The check ignores case but the key is decoded as given;
                // if decoding throws, the catch below reports OTPNotResolved.
                if (ValidateBase32(key))
                {
                    byte[] secretKey = Base32.Base32Encoder.Decode(key);
                    totp = new Totp(secretKey, step, mode, size);
                }
                else if (ValidateBase64(key))
                {
                    // Reached for keys with characters outside the Base32 alphabet, such as '0',
                    // '1', '+' or '/', that still decode as Base64; ValidateBase64 already decoded
                    // once and this decodes again to get the bytes.
                    byte[] secretKey = Convert.FromBase64String(key);
                    totp = new Totp(secretKey, step, mode, size);
                }

                // Neither check accepted the key, so it is reported the same way as an empty key.
                if (totp == null)
                {
                    result.Code = "0";
                    result.RemainingSeconds = 0;
                    result.Status = OTPResultStatus.KeyNotSet;
                    return result;
                }

                // The code and its remaining seconds are read back to back from the same Totp
                // instance built with the chosen step, algorithm and size.
                result.Code = totp.ComputeTotp();
                result.RemainingSeconds = totp.RemainingSeconds();
                result.Status = OTPResultStatus.Success;
                return result;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged at error level; the result keeps its
                // OTPInfo and falls through to OTPNotResolved below.
                BusinessManager.LogService.LogDebug("OtpHelper.Generate, Exception = " + ex.Message, DebugLevel.Error);
            }

            result.Status = OTPResultStatus.OTPNotResolved;
            return result;

        }


        /// <summary>
        /// Blank settings: empty key, six digits, SHA-1 and a zero time step. ParseOTPString
        /// returns these when the text is not usable, and passing them to Generate yields KeyNotSet
        /// because the key is empty.
        /// </summary>
        public static OTPInfo GetDefaultOTPInfo()
        {
            return new OTPInfo()
            {
                Key = string.Empty,
                TimeStep = 0,
                CodeSize = OTPCodeSize.SixDigit,
                HashAlgorithm = OTPHashAlgorithm.SHA1,
                QRCodeApplicationName = string.Empty,
                QRCodeAccountName = string.Empty
            };
        }

        /// <summary>
        /// Maps failure statuses to resource messages; Success, OTPPromptCanceled and any unlisted
        /// status return an empty string. The permission message is formatted with the name of the
        /// Execute role right.
        /// </summary>
        public static string GetErrorMessage(OTPResultStatus status)
        {
            var errorMessage = string.Empty;
            switch (status)
            {
                case OTPResultStatus.KeyNotSet:
                    errorMessage = MsgResources.TheKeyIsEitherEmptyOrContainsInvalidCharacters;
                    break;
                case OTPResultStatus.OTPNotResolved:
                    errorMessage = MsgResources.ThereWasAnErrorGeneratingTheCode;
                    break;
                case OTPResultStatus.OTPNotFound:
                    errorMessage = MsgResources.TheOTPAttachedToThisRecordCouldNotBeFound;
                    break;
                case OTPResultStatus.OTPParsingError:
                    errorMessage = MsgResources.ThereWasAnErrorParsingTheOTPData;
                    break;
                case OTPResultStatus.MissingSecurityRoleRight:
                    errorMessage = String.Format(MsgResources.UnableToResolveTheOTPMakeSureYouHaveTheXPermission, BusinessResources.SecurityRoleRight_Execute);
                    break;
            }

            return errorMessage;
        }

        /// <summary>
        /// Finds the combine mode that applies to an entry. A non-Inherit mode on the entry itself
        /// wins; Inherit starts a scan of the inherited groups; a null entry, or a chain where
        /// every entry inherits, gives UseConnectionSetting. isNewEntry keeps a session template's
        /// last array element in the scan.
        /// </summary>
        public static OTPCombineMode GetInheritedOTPCombineMode(Connection connection, bool isNewEntry = false)
        {
            if (connection == null)
            {
                return OTPCombineMode.UseConnectionSetting;
            }

            if (connection.OTP.CombineMode == OTPCombineMode.Inherit)
            {
                // The loop below reads this array from the last index down to zero and stops at
                // the first entry that does not inherit, so higher indexes take precedence.
                Connection[] connections = GroupConnectionTypeManager.GetInheritedGroups(connection, true);

                int connectionsCount = connections.Length;

                // if current entry is a session template, we don't inherit from it
                if (connection.ConnectionType == ConnectionType.SessionTemplate && !isNewEntry)
                {
                    // Shortens the scan by one so the element at the final index is never read;
                    // this happens only for a session template that is not new. For an empty array
                    // the count becomes -1 and the loop does not run.
                    connectionsCount--;
                }

                // Example: modes [OTPTrue, Inherit, Inherit] are read at index 2, then 1, then 0,
                // and OTPTrue is returned from index 0. Null slots are skipped rather than ending
                // the scan.
                for (int index = connectionsCount - 1; index > -1; index--)
                {
                    Connection currentConnection = connections[index];
                    if (currentConnection != null)
                    {
                        if (currentConnection.OTP.CombineMode != OTPCombineMode.Inherit)
                        {
                            return currentConnection.OTP.CombineMode;
                        }
                    }
                }
            }
            else
            {
                return connection.OTP.CombineMode;
            }

            return OTPCombineMode.UseConnectionSetting;
        }

        /// <summary>
        /// Returns the entry whose OTP settings apply, walking the groups as
        /// GetInheritedOTPCombineMode does but testing the source mode. The entry itself comes back
        /// when its mode is neither Inherit nor the Internet special case; a null entry, or a chain
        /// with no mode of its own, gives null.
        /// </summary>
        public static Connection GetInheritedOTPConnection(Connection connection, bool isNewEntry = false)
        {
            if (connection == null)
            {
                return null;
            }


            CredentialSourceMode modeToAssess = connection.OTP.SourceMode;
            // An Internet source whose credential ID equals this fixed identifier is resolved
            // through the groups just like Inherit; the ID is upper-cased first, so a lower-case
            // stored ID matches too. An Internet source with any other ID returns the entry
            // itself.
            if (modeToAssess == CredentialSourceMode.Inherit ||
               (modeToAssess == CredentialSourceMode.Internet && (String.Equals(connection.CredentialConnectionID.ToUpper(), "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF"))))
            {
                Connection[] connections = GroupConnectionTypeManager.GetInheritedGroups(connection, true);

                int connectionsCount = connections.Length;

                // if current entry is a session template, we don't inherit from it
                if (connection.ConnectionType == ConnectionType.SessionTemplate && !isNewEntry)
                {
                    connectionsCount--;
                }

                for (int index = connectionsCount - 1; index > -1; index--)
                {
                    Connection currentConnection = connections[index];
                    if (currentConnection != null)
                    {
                        // The ancestor returned here can itself use the Internet mode, including
                        // the special identifier; it is not resolved a second time in this method.
                        if (currentConnection.OTP.SourceMode != CredentialSourceMode.Inherit)
                        {
                            return currentConnection;

                        }
                    }
                }
            }
            else
            {
                return connection;
            }

            return null;
        }

        /// <summary>
        /// Same group walk as the two methods above, returning the first non-Inherit source mode. A
        /// null entry or a chain where everything inherits gives NoOTP, which UsesOTP reads as no
        /// OTP. The Internet special identifier is not treated as Inherit here.
        /// </summary>
        public static CredentialSourceMode GetInheritedOTPCredentialSourceMode(Connection connection, bool isNewEntry = false)
        {
            if (connection == null)
            {
                return CredentialSourceMode.NoOTP;
            }

            if (connection.OTP.SourceMode == CredentialSourceMode.Inherit)
            {
                Connection[] connections = GroupConnectionTypeManager.GetInheritedGroups(connection, true);

                int connectionsCount = connections.Length;

                // if current entry is a session template, we don't inherit from it
                if (connection.ConnectionType == ConnectionType.SessionTemplate && !isNewEntry)
                {
                    connectionsCount--;
                }

                for (int index = connectionsCount - 1; index > -1; index--)
                {
                    Connection currentConnection = connections[index];
                    if (currentConnection != null)
                    {
                        if (currentConnection.OTP.SourceMode != CredentialSourceMode.Inherit)
                        {
                            return currentConnection.OTP.SourceMode;
                        }
                    }
                }
            }
            else
            {
                return connection.OTP.SourceMode;
            }

            return CredentialSourceMode.NoOTP;
        }

        /// <summary>
        /// Same digit mapping as FromOTPCodeSize: 8 for EightDigit and 6 for everything else.
        /// </summary>
        public static int GetIntFromOTPCodeSize(OTPCodeSize codeSize)
        {
            switch (codeSize)
            {
                case OTPCodeSize.EightDigit:
                    return 8;
                case OTPCodeSize.SixDigit:
                default:
                    return 6;
            }
        }

        /// <summary>
        /// Returns the entry that holds the OTP rather than the OTP values. ignorePrompts
        /// suppresses every selection and question dialog and returns null wherever one would have
        /// been shown. Internet and Default sources return the resolved entry itself; Prompt and
        /// unlisted modes return null.
        /// </summary>
        public static Connection GetLinkedOTPEntry(Connection connection, bool ignorePrompts)
        {
            if (connection == null)
            {
                return null;
            }

            // isNewEntry is not passed, so for a session template the last group element is left
            // out of the scan.
            Connection inheritedOtpConnection = GetInheritedOTPConnection(connection);

            if (inheritedOtpConnection == null)
            {
                return null;
            }

            switch (inheritedOtpConnection.OTP.SourceMode)
            {
                case CredentialSourceMode.DataSource:
                    // An empty ID means nothing is linked and the break leads to null. An ID that
                    // converts to Guid.Empty means the entry is chosen at run time from the data
                    // source OTP credentials, through the user-vault variant of the dialog.
                    if (!string.IsNullOrEmpty(inheritedOtpConnection.OTP.ConnectionID))
                    {
                        if (inheritedOtpConnection.OTP.ConnectionID.ToGuid() == Guid.Empty)
                        {
                            return ignorePrompts ? null : SelectUserVaultCredential(EngineCurrencyManager.DataSourceEngine.OTPCredentials);
                        }

                        // A non-empty ID is looked up directly and whatever FindConnection returns
                        // is passed back.
                        return EngineCurrencyManager.DataSourceEngine.FindConnection(inheritedOtpConnection.OTP.ConnectionID);
                    }
                    break;
                case CredentialSourceMode.PrivateVault:
                    if (!string.IsNullOrEmpty(inheritedOtpConnection.OTP.ConnectionID))
                    {
                        if (inheritedOtpConnection.OTP.ConnectionID.ToGuid() == Guid.Empty)
                        {
                            return ignorePrompts ? null : SelectUserVaultCredential(EngineCurrencyManager.PrivateVaultEngine.OTPCredentials);
                        }
                        return EngineCurrencyManager.PrivateVaultEngine.FindConnection(inheritedOtpConnection.OTP.ConnectionID);
                    }
                    break;
                case CredentialSourceMode.Internet:
                    return inheritedOtpConnection;
                case CredentialSourceMode.PrivateVaultSearch:
                    Connection privateCredentialConnection = null;
                    string privateVaultSearchString = inheritedOtpConnection.OTP.PrivateVaultSearchString;
                    if (!string.IsNullOrEmpty(privateVaultSearchString))
                    {
                        // Variables in the search string are expanded against the resolved entry
                        // before searching, then the found ID is looked up in the private vault; a
                        // null search result passes a null ID on through the ?. operator.
                        privateVaultSearchString = VariableManager.ReplaceVariables(privateVaultSearchString, inheritedOtpConnection);
                        PrivateSearchStringResult accessorProperty =
                            PrivateConnectionManager.FindConnectionIDByName(privateVaultSearchString, ConnectionType.Credential, CredentialResolverConnectionType.OTP);
                        privateCredentialConnection = EngineCurrencyManager.PrivateVaultEngine.FindConnection(accessorProperty?.GetConnectionID());
                    }

                    // Reached when the search string was empty or matched nothing. Without
                    // ignorePrompts the user is asked whether to pick another entry, and either No
                    // or an empty pick returns null; with ignorePrompts the null is returned
                    // without asking.
                    if (privateCredentialConnection == null && !ignorePrompts)
                    {
                        if (UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.UnableToFindThePrivateVaultOTPCredentialEntryXDoYouWantToSelectAnotherOTPCredentialEntry, privateVaultSearchString)) == DialogResult.Yes)
                        {

                            privateCredentialConnection = SelectUserVaultCredential(EngineCurrencyManager.PrivateVaultEngine.OTPCredentials);
                
                            if (privateCredentialConnection == null)
                            {
                                return null;
                            }
                        }
                        else
                        {
                            // cancel
                            return null;
                        }
                    }

                    return privateCredentialConnection;
                // Default mode keeps the OTP on the resolved entry, so that entry is the linked
                // one.
                case CredentialSourceMode.Default:
                    return inheritedOtpConnection;
                case CredentialSourceMode.Prompt:
                    return null;
                default:
                    return null;
            }
            // Reached from the DataSource and PrivateVault cases when their ID is empty.
            return null;
        }

        ///<param name="status">null if successfull: out param status is set to null when code gets validated</param>
        public static OTPInfo GetOTPInfo(Connection connection, out OTPResultStatus? status, bool ignoreAddOns = false, bool requiresSessionSpecific = false)
        {
            // Checks run in a fixed order: credential entries, then VPN add-on settings, then
            // web-style types, then the group inheritance chain. Success leaves status null; the
            // failure paths set it and return null. The one null return with status still null
            // comes from a VPN add-on whose credential entry was not found or not chosen.
            status = null;

            if (connection.ConnectionType == ConnectionType.Credential)
            {
                // Selective credential types get their key from the host's credentials. The second
                // argument tells whether the user may see the password, either through a role or
                // through the entry's own allowance.
                if (connection.Credentials.CredentialType == CredentialResolverConnectionType.SelectiveOTPHost || connection.Credentials.CredentialType == CredentialResolverConnectionType.SelectiveOTPMultitier)
                {
                    try
                    {
                        var credentialInfo = ConnectionTypeManager.GetHostCredentialInfo(connection, SecurityRoleManager.CanViewPassword(connection) || connection.AllowViewPasswordAction);
                        if (credentialInfo == null || String.IsNullOrEmpty(credentialInfo.OTPKey))
                        {
                            status = OTPResultStatus.KeyNotSet;
                            return null;
                        }

                        // Even when a key came back, it is handed out only if the resolved
                        // credentials allow viewing the password; otherwise the caller sees the
                        // same status as a missing key.
                        if (credentialInfo.CanViewPassword)
                        {
                            return new OTPInfo()
                            {
                                Key = credentialInfo.OTPKey,
                                TimeStep = credentialInfo.OTPTimeStep,
                                HashAlgorithm = ToOTPHashAlgorithm(credentialInfo.OTPHashAlgorithm),
                                CodeSize = ToOTPCodeSize(credentialInfo.OTPCodeSize),
                                QRCodeAccountName = credentialInfo.OTPAccountName,
                                QRCodeApplicationName = credentialInfo.OTPApplicationName
                            };
                        }
                        else
                        {
                            status = OTPResultStatus.KeyNotSet;
                            return null;
                        }
                    }
                    catch (UserCancelConnectionException)
                    {
                        status = OTPResultStatus.OTPPromptCanceled;
                        return null;
                    }
                }
                else
                {

                    // Other credential entries carry the OTP directly in their credentials; an
                    // empty key is KeyNotSet and the inheritance chain is not consulted for
                    // credential entries.
                    if (!string.IsNullOrEmpty(connection.Credentials.OTPKey))
                    {
                        return GetOTPInfo(connection.Credentials);
                    }

                    status = OTPResultStatus.KeyNotSet;
                    return null;
                }
            }

            // Add-on properties are searched as text for the configuration class name. Sophos is
            // tested first and, being an else-if, keeps OpenVPN from being tried even when its
            // TryGetOTPInfo declines. When neither returns, the lookup continues with the web and
            // inheritance checks below.
            if (connection.ConnectionType == ConnectionType.VPN && connection.VPN?.AddOn?.Properties != string.Empty && !ignoreAddOns)
            {
                var properties = VariableManager.ReplaceVariables(connection.VPN?.AddOn?.Properties, connection);
                if (properties.Contains(nameof(SophosVPNConfiguration)))
                {
                    if (TryGetOTPInfo(SophosVPNConfiguration.FromXml(properties), out OTPInfo info))
                    {
                        return info;
                    }
                }
                else if (properties.Contains(nameof(OpenVPNConfiguration)) && TryGetOTPInfo(OpenVPNConfiguration.FromXml(properties), out OTPInfo info))
                {
                    return info;
                }

            }
            // Web entries need the WebOtp data entry type, while CiscoWebEx, iDrac and ILO qualify
            // by type alone. Each is read through IWebConnection so GetWebOTPInfo treats them the
            // same way.
            if ((connection.ConnectionType == ConnectionType.Web && connection.DataEntry.HasType(DataEntryConnectionType.WebOtp)) || connection.ConnectionType == ConnectionType.CiscoWebEx || connection.ConnectionType == ConnectionType.iDrac || connection.ConnectionType == ConnectionType.ILO)
            {
                IWebConnection webConnection;
                if (connection.ConnectionType == ConnectionType.iDrac)
                {
                    webConnection = connection.IDrac;
                }
                else if (connection.ConnectionType == ConnectionType.ILO)
                {
                    webConnection = connection.ILO;
                }
                else
                {
                    webConnection = connection.AsWebConnection();
                }

                try
                {
                    // A null result falls through to the inheritance lookup below. Any exception
                    // ends the search: a user cancel gives OTPPromptCanceled and anything else
                    // gives KeyNotSet.
                    OTPInfo otpInfo = GetWebOTPInfo(webConnection);
                    if (otpInfo != null)
                    {
                        return otpInfo;
                    }
                }
                catch (Exception e)
                {
                    if (e is UserCancelConnectionException)
                    {
                        status = OTPResultStatus.OTPPromptCanceled;
                        return null;
                    }
                    else
                    {
                        status = OTPResultStatus.KeyNotSet;
                        return null;
                    }
                }


            }

            // Fallback for every type: the OTP settings of the entry itself or of the group
            // GetInheritedOTPConnection picks. NoOTP on that entry, or no entry found, ends in
            // KeyNotSet.
            Connection otpConnection = GetInheritedOTPConnection(connection);
            if (otpConnection != null && otpConnection.OTP.SourceMode != CredentialSourceMode.NoOTP)
            {
                // Session-specific callers accept only an OTP whose combine mode is OTPTrue, read
                // directly from the resolved entry rather than through GetInheritedOTPCombineMode.
                if (requiresSessionSpecific)
                {
                    if (otpConnection.OTP.CombineMode != OTPCombineMode.OTPTrue)
                    {
                        status = OTPResultStatus.KeyNotSet;
                        return null;
                    }
                }

                OTPInfo otpInfo;
                OTPResultStatus otpInfoStatus;

                // True with null settings means a linked entry was configured but not found, for
                // example an ID that no longer exists in the data source; that is logged and
                // reported as OTPNotFound.
                if (TryResolveConnectionOTPInfo(otpConnection, out otpInfo, out otpInfoStatus))
                {
                    if (otpInfo == null)
                    {
                        BusinessManager.LogService.LogDebug(MsgResources.CouldntFindOTPCredentialEntry, DebugLevel.Error);
                        status = OTPResultStatus.OTPNotFound;
                        return null;
                    }

                    return otpInfo;
                }

                // Cancels and missing rights pass through unchanged; every other false result,
                // including those that left the status at Success, is reported as OTPNotFound.
                if (otpInfoStatus == OTPResultStatus.OTPPromptCanceled ||
                    otpInfoStatus == OTPResultStatus.MissingSecurityRoleRight)
                {
                    status = otpInfoStatus;
                    return null;
                }
                status = OTPResultStatus.OTPNotFound;
                return null;
            }

            status = OTPResultStatus.KeyNotSet;
            return null;
        }

        /// <summary>
        /// Same mapping as FromOTPHashAlgorithm.
        /// </summary>
        public static string GetStringFromOTPHashAlgorithm(OTPHashAlgorithm hashAlgorithm)
        {
            switch (hashAlgorithm)
            {
                case OTPHashAlgorithm.SHA256:
                    return "SHA256";
                case OTPHashAlgorithm.SHA512:
                    return "SHA512";
                case OTPHashAlgorithm.SHA1:
                default:
                    return "SHA1";
            }
        }

        /// <summary>
        /// https://github.com/google/google-authenticator/wiki/Key-Uri-Format
        /// </summary>
        public static OTPInfo ParseOTPString(string otp)
        {
            // Parses an otpauth-style key URI. Text that Uri cannot parse, or a query without a
            // secret, yields the blank settings of GetDefaultOTPInfo rather than null. Missing
            // parameters fall back to 6 digits, a 30-second period and SHA1.
            Uri Url;
            NameValueCollection qscoll;

            try
            {
                Url = new Uri(otp);
                qscoll = WebHelper.ParseQueryString(Url.Query);
            }
            catch (Exception)
            {
                return OtpHelper.GetDefaultOTPInfo();
            }

            if (qscoll["secret"] == null)
            {
                return OtpHelper.GetDefaultOTPInfo();
            }

            var accountName = string.Empty;
            var accountNameTmp = Url.AbsolutePath.IndexOf(':');
            if (accountNameTmp > -1)
            {
                accountName = Url.AbsolutePath.Substring(accountNameTmp + 1);
            }

            var applicationName = string.Empty;
            if (qscoll["issuer"] != null)
                applicationName = qscoll["issuer"];

            // Any parsed number is kept here, but ToOTPCodeSize below turns every value except 8
            // into six digits, so digits=7 gives a six-digit code.
            var codeSize = 6;
            if (int.TryParse(qscoll["digits"], out var tmpCodeSize))
            {
                codeSize = tmpCodeSize;
            }

            // The period is taken as parsed with no range check; a missing or non-numeric value
            // keeps 30.
            var timeStep = 30;
            if (int.TryParse(qscoll["period"], out var tmpTimeStep))
            {
                timeStep = tmpTimeStep;
            }

            // The algorithm text is passed on as written; ToOTPHashAlgorithm matches exact
            // upper-case names, so "sha256" ends up as SHA1.
            string hashAlgorithmString = "SHA1";
            if (qscoll["algorithm"] != null)
            {
                hashAlgorithmString = qscoll["algorithm"];
            }

            // The secret is known to be present at this point; it is URL-decoded only when it
            // contains a '%'.
            string otpKey = null;
            if (qscoll["secret"] != null)
            {
                otpKey = qscoll["secret"];
                if (otpKey.Contains("%"))
                    otpKey = HtmlUtils.UrlDecode(otpKey);
            }

            return new OTPInfo()
            {
                Key = otpKey,
                CodeSize = ToOTPCodeSize(codeSize),
                TimeStep = timeStep,
                HashAlgorithm = ToOTPHashAlgorithm(hashAlgorithmString),
                QRCodeAccountName = accountName,
                QRCodeApplicationName = applicationName
            };
        }

        /// <summary>
        /// Only 8 maps to EightDigit; every other count, including 0 and negative values, maps to
        /// SixDigit.
        /// </summary>
        public static OTPCodeSize ToOTPCodeSize(int codeSize)
        {
            switch (codeSize)
            {
                case 8:
                    return OTPCodeSize.EightDigit;
                default:
                    return OTPCodeSize.SixDigit;
            }
        }

        /// <summary>
        /// Null or empty text and any unrecognised name map to SHA1; matching is exact and
        /// case-sensitive.
        /// </summary>
        public static OTPHashAlgorithm ToOTPHashAlgorithm(string hashAlgorithm)
        {
            if (string.IsNullOrEmpty(hashAlgorithm))
            {
                return OTPHashAlgorithm.SHA1;
            }

            switch (hashAlgorithm)
            {
                case "SHA256":
                    return OTPHashAlgorithm.SHA256;
                case "SHA512":
                    return OTPHashAlgorithm.SHA512;
                case "SHA1":
                default:
                    return OTPHashAlgorithm.SHA1;
            }
        }
        public static bool TryResolveConnectionOTPInfo(Connection connection,
            out OTPInfo otpInfo, out OTPResultStatus status)
        {
            // Returns false when nothing could be resolved, with status set to OTPPromptCanceled
            // or MissingSecurityRoleRight where that is the reason and left at Success otherwise.
            // Returns true once a source mode was handled, even if the linked entry was not found
            // and otpInfo is still null.
            otpInfo = null;
            status = OTPResultStatus.Success;
            if (connection == null)
            {
                return false;
            }

            // When called from GetOTPInfo with an already resolved entry, that entry comes back
            // from this lookup unless it uses the Internet special identifier, in which case its
            // groups are walked again.
            Connection otpConnection = GetInheritedOTPConnection(connection);

            if (otpConnection == null)
            {
                return false;
            }

            switch (otpConnection.OTP.SourceMode)
            {
                case CredentialSourceMode.DataSource:
                case CredentialSourceMode.SharedCredentialRepository:
                    // Shared-repository mode resolves exactly like the data source mode. An empty
                    // ID leaves otpInfo null and still returns true, and an ID converting to
                    // Guid.Empty asks the user to choose.
                    if (!string.IsNullOrEmpty(otpConnection.OTP.ConnectionID))
                    {
                        Connection credentialsConnection;
                        if (otpConnection.OTP.ConnectionID.ToGuid() == Guid.Empty)
                        {
                            credentialsConnection = SelectCredential(EngineCurrencyManager.DataSourceEngine.OTPCredentials);
                            if (credentialsConnection == null)
                            {
                                // cancel
                                status = OTPResultStatus.OTPPromptCanceled;
                                return false;
                            }
                        }
                        else
                        {
                            // An ID that is not found leaves credentialsConnection null, so
                            // otpInfo stays null and the method returns true.
                            credentialsConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(otpConnection.OTP.ConnectionID);
                        }

                        if (credentialsConnection != null)
                        {
                            // The chosen or found entry must allow copying its OTP; otherwise the
                            // lookup stops with MissingSecurityRoleRight, which GetErrorMessage
                            // explains.
                            if (!ActionManager.CanCopyOTP(credentialsConnection))
                            {
                                status = OTPResultStatus.MissingSecurityRoleRight;
                                return false;
                            }
                            otpInfo = GetOTPInfo(credentialsConnection.Credentials);
                        }
                    }
                    break;
                case CredentialSourceMode.PrivateVault:
                case CredentialSourceMode.PrivateVaultCredentialRepository:
                    // Private vault modes follow the data source logic but use the private vault
                    // engine and the user-vault variant of the selection dialog.
                    if (!string.IsNullOrEmpty(otpConnection.OTP.ConnectionID))
                    {

                        Connection credentialsConnection;

                        if (otpConnection.OTP.ConnectionID.ToGuid() == Guid.Empty)
                        {
                            credentialsConnection = SelectUserVaultCredential(EngineCurrencyManager.PrivateVaultEngine.OTPCredentials);

                            if (credentialsConnection == null)
                            {
                                // cancel
                                status = OTPResultStatus.OTPPromptCanceled;
                                return false;
                            }
                        }
                        else
                        {
                            credentialsConnection = EngineCurrencyManager.PrivateVaultEngine.FindConnection(otpConnection.OTP.ConnectionID);
                        }

                        if (credentialsConnection != null)
                        {
                            if (!ActionManager.CanCopyOTP(credentialsConnection))
                            {
                                status = OTPResultStatus.MissingSecurityRoleRight;
                                return false;
                            }
                            otpInfo = GetOTPInfo(credentialsConnection.Credentials);
                        }
                    }
                    break;
                case CredentialSourceMode.Internet:
                    // Private entries resolve through their personal connection ID and others
                    // through the credential connection ID; a null result returns false with
                    // status still Success.
                    var result = CredentialTypeManager.GetCredentialResolved(otpConnection, otpConnection.IsPrivate ? otpConnection.PersonalConnectionID : otpConnection.CredentialConnectionID,
                        CredentialRepositoryDestination.Unspecified, CredentialResolveMode.OTP, null, null);
                    if (result == null)
                    {
                        return false;
                    }

                    // The resolver reports algorithm and code size in raw form; they are converted
                    // here through ToOTPHashAlgorithm and ToOTPCodeSize.
                    otpInfo = new OTPInfo()
                    {
                        Key = result.OTPKey,
                        TimeStep = result.OTPTimeStep, 
                        HashAlgorithm = ToOTPHashAlgorithm(result.OTPHashAlgorithm),
                        CodeSize = ToOTPCodeSize(result.OTPCodeSize),
                        QRCodeAccountName = result.OTPAccountName,
                        QRCodeApplicationName = result.OTPApplicationName
                    };
                    break;
                case CredentialSourceMode.PrivateVaultSearch:
                    {
                        Connection privateCredentialConnection = null;
                        
                        string privateVaultSearchString = otpConnection.OTP.PrivateVaultSearchString;

                        if (!string.IsNullOrEmpty(privateVaultSearchString))
                        {
                            privateVaultSearchString = VariableManager.ReplaceVariables(privateVaultSearchString, otpConnection);
                            PrivateSearchStringResult accessorProperty = PrivateConnectionManager.FindConnectionIDByName(privateVaultSearchString, ConnectionType.Credential, CredentialResolverConnectionType.OTP);
                            privateCredentialConnection = EngineCurrencyManager.PrivateVaultEngine.FindConnection(accessorProperty?.GetConnectionID());
                        }

                        // No flag skips these dialogs here: an empty or unmatched search always
                        // asks the user, and either No or an empty pick is reported as a cancel.
                        if (privateCredentialConnection == null)
                        {
                            if (UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.UnableToFindThePrivateVaultOTPCredentialEntryXDoYouWantToSelectAnotherOTPCredentialEntry, privateVaultSearchString)) == DialogResult.Yes)
                            {
                                privateCredentialConnection = SelectUserVaultCredential(EngineCurrencyManager.PrivateVaultEngine.OTPCredentials);
                                if (privateCredentialConnection == null)
                                {
                                    // cancel
                                    status = OTPResultStatus.OTPPromptCanceled;
                                    return false;
                                }
                            }
                            else
                            {
                                // cancel
                                status = OTPResultStatus.OTPPromptCanceled;
                                return false;
                            }
                        }

                        // privateCredentialConnection is non-null here, since every path that left
                        // it null returned above.
                        otpInfo = GetOTPInfo(privateCredentialConnection.Credentials);
                    }
                    break;
                case CredentialSourceMode.Default:
                case CredentialSourceMode.CustomCredentials:
                    // Default and custom modes keep the OTP fields on the resolved entry and copy
                    // them as they are; an empty key is only noticed later, when Generate reports
                    // KeyNotSet.
                    otpInfo = new OTPInfo()
                    {
                        Key = otpConnection.OTP.Key,
                        TimeStep = otpConnection.OTP.TimeStep,
                        HashAlgorithm = otpConnection.OTP.HashAlgorithm,
                        CodeSize = otpConnection.OTP.CodeSize,
                        QRCodeAccountName = otpConnection.OTP.QRCodeAccountName,
                        QRCodeApplicationName = otpConnection.OTP.QRCodeApplicationName
                    };
                    break;
                case CredentialSourceMode.Prompt:
                    // Only NeedsPrompt is set; Generate(Connection) shows the prompt, and a caller
                    // that computes from these settings directly gets KeyNotSet.
                    otpInfo = new OTPInfo()
                    {
                        NeedsPrompt = true
                    };
                    break;
                default:
                    // Modes with no OTP handling here, such as NoOTP, return false with status
                    // Success.
                    return false;
            }

            return true;
        }

        public static bool UsesOTP(Connection connection, bool linkable = false)
        {
            // For credential entries the answer is final; for other types the type-specific checks
            // can only return true, and an entry that fails them falls through to its source mode.
            // linkable excludes the selective credential types unless they also hold a key.
            if (connection.ConnectionType == ConnectionType.Credential)
            {
                if (!linkable && (connection.Credentials.CredentialType == CredentialResolverConnectionType.SelectiveOTPHost || connection.Credentials.CredentialType == CredentialResolverConnectionType.SelectiveOTPMultitier))

                {
                    return true;
                }

                return !string.IsNullOrEmpty(connection.Credentials.OTPKey);
            }
            if ( connection.ConnectionType == ConnectionType.Web)
            {
                // Any one of a linked credential ID, a private vault search string or an inline
                // key counts; none of them is checked for validity.
                if( connection.DataEntry.ConnectionTypes.Count(ct => ct.DataEntryConnectionType == DataEntryConnectionType.WebOtp) > 0)
                {
                    if (!string.IsNullOrEmpty(connection.DataEntry.WebOTPCredentialId) || !string.IsNullOrEmpty(connection.DataEntry.WebOTPPrivateVaultSearchString) ||!string.IsNullOrEmpty(connection.DataEntry.WebOTPKey))
                    {
                        return true;
                    }

                }
            }

            if (connection.ConnectionType == ConnectionType.CiscoWebEx)
            {
                if (!string.IsNullOrEmpty(connection.Web.OTPCredentialId) || !string.IsNullOrEmpty(connection.Web.OTPPrivateVaultSearchString) || !string.IsNullOrEmpty(connection.Web.OTPKey))
                {
                    return true;
                }
            }

            // Both VPN configurations are checked independently here, unlike GetOTPInfo where a
            // Sophos match stops OpenVPN from being tried; the conditions are the ones
            // TryGetOTPInfo requires before it returns settings.
            if (connection.ConnectionType == ConnectionType.VPN && connection.VPN?.AddOn?.Properties != string.Empty)
            {
                var properties = VariableManager.ReplaceVariables(connection.VPN?.AddOn?.Properties, connection);
                if (properties.Contains(nameof(SophosVPNConfiguration)))
                {
                    var sophosVpnConfiguration = SophosVPNConfiguration.FromXml(properties);
                    if (sophosVpnConfiguration.TwoFactorAuthenticatorType == OpenVPNTwoFactorAuthenticatorType.OTPQRCode && sophosVpnConfiguration.AuthUserPass && sophosVpnConfiguration.AuthStoreCredentials)
                    {
                        return true;
                    }
                }

                if (properties.Contains(nameof(OpenVPNConfiguration)))
                {
                    var openVpnConfiguration = OpenVPNConfiguration.FromXml(properties);
                    if (openVpnConfiguration.TwoFactorAuthenticatorType == OpenVPNTwoFactorAuthenticatorType.OTPQRCode && openVpnConfiguration.AuthUserPass && openVpnConfiguration.AuthStoreCredentials)
                    {
                        return true;
                    }
                }
            }

            // Inherit defers to the chain's mode; every mode other than NoOTP counts as using OTP,
            // Prompt included.
            switch (connection.OTP.SourceMode)
            {
                case CredentialSourceMode.Inherit:
                    return GetInheritedOTPCredentialSourceMode(connection) != CredentialSourceMode.NoOTP;
                case CredentialSourceMode.NoOTP: 
                    return false;
                default: 
                    return true;
            }
        }

        public static bool ValidateBase32(string base32String)
        {
            // Checks characters only: the text is upper-cased and trailing '=' removed, then every
            // character must be in the alphabet. "abcd2345" passes as "ABCD2345", while "abcd1"
            // fails on '1'. Length and padding amount are not checked, and a string made only of
            // '=' trims to empty and passes.
            string trimEndString = base32String.ToUpperInvariant().TrimEnd(BASE32_PADDING_CHARACTER);
            foreach (char c in trimEndString)
            {
                if (BASE32_ENCODING_CHARS.IndexOf(c) < 0)
                    return false;
            }
            return true;
        }

        public static bool ValidateBase64(string base64String)
        {
            // Tests by decoding and discarding the bytes; any exception, such as a format error,
            // counts as invalid.
            try
            {
                Convert.FromBase64String(base64String);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static OtpResult GetDefaultOtpResult(OTPResultStatus status)
        {
            // Failure result without OTPInfo: code "0", no remaining time and only the status set.
            return new OtpResult()
            {
                Code = "0",
                RemainingSeconds = 0,
                Status = status
            };
        }

        internal static OTPInfo GetOTPInfo(CredentialsConnection credentialsConnection)
        {
            // Copies the six OTP fields of a credential set into a new OTPInfo and leaves
            // NeedsPrompt at its default. The key is not checked, so an empty key reaches Generate
            // and comes back as KeyNotSet.
            return new OTPInfo()
            {
                Key = credentialsConnection.OTPKey,
                TimeStep = credentialsConnection.OTPTimeStep,
                HashAlgorithm = credentialsConnection.OTPHashAlgorithm,
                CodeSize = credentialsConnection.OTPCodeSize,
                QRCodeAccountName = credentialsConnection.OTPQRCodeAccountName,
                QRCodeApplicationName = credentialsConnection.OTPQRCodeApplicationName
            };
        }

        private static OTPInfo GetWebOTPInfo(IWebConnection webConnection)
        {
            // Web OTP sources are tried in a fixed order: a linked data source credential, then a
            // private vault search, then an inline key. The first one configured decides, so a
            // linked entry that cannot be found returns null without trying the later sources. A
            // null connection or nothing configured also gives null.
            if (webConnection != null)
            {
                if (!string.IsNullOrEmpty(webConnection.OTPCredentialId))
                {
                    Connection credentialEntry = EngineCurrencyManager.DataSourceEngine.FindConnection(webConnection.OTPCredentialId);

                    if (credentialEntry == null)
                    {
                        return null;
                    }

                    return new OTPInfo()
                    {
                        Key = credentialEntry.Credentials.OTPKey,
                        TimeStep = credentialEntry.Credentials.OTPTimeStep,
                        HashAlgorithm = credentialEntry.Credentials.OTPHashAlgorithm,
                        CodeSize = credentialEntry.Credentials.OTPCodeSize,
                        QRCodeAccountName = credentialEntry.Credentials.OTPQRCodeAccountName,
                        QRCodeApplicationName = credentialEntry.Credentials.OTPQRCodeApplicationName
                    };
                }

                if (!string.IsNullOrEmpty(webConnection.OTPPrivateVaultSearchString))
                {
                    // The search itself is done by WebBrowserManager from the web connection's own
                    // settings.
                    Connection privateCredentialEntry = WebBrowserManager.FindOTPPrivateVaultSearch(webConnection);
                    if (privateCredentialEntry == null)
                    {
                        return null;
                    }

                    return new OTPInfo()
                    {
                        Key = privateCredentialEntry.Credentials.OTPKey,
                        TimeStep = privateCredentialEntry.Credentials.OTPTimeStep,
                        HashAlgorithm = privateCredentialEntry.Credentials.OTPHashAlgorithm,
                        CodeSize = privateCredentialEntry.Credentials.OTPCodeSize,
                        QRCodeAccountName = privateCredentialEntry.Credentials.OTPQRCodeAccountName,
                        QRCodeApplicationName = privateCredentialEntry.Credentials.OTPQRCodeApplicationName
                    };
                }

                if (!string.IsNullOrEmpty(webConnection.OTPKey))
                {
                    return new OTPInfo()
                    {
                        Key = webConnection.OTPKey,
                        TimeStep = webConnection.OTPTimeStep,
                        HashAlgorithm = webConnection.OTPHashAlgorithm,
                        CodeSize = webConnection.OTPCodeSize,
                        QRCodeAccountName = webConnection.OTPAccount,
                        QRCodeApplicationName = webConnection.OTPApplication
                    };
                }
            }

            return null;
        }

        private static string ScrubAccountName(string identity)
        {
            int num = identity.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase);
            if (num >= 0 && num < identity.Length)
            {
                identity = identity.Substring(num + 1);
            }

            return identity;
        }

        private static bool TryGetOTPInfo(OpenVPNConfiguration openVpnConfiguration, out OTPInfo info)
        {
            // Applies only when the configuration uses QR-code OTP with user/password
            // authentication and stored credentials; otherwise it returns false and the caller
            // moves on. Once those hold it returns true with settings from a credential entry,
            // prompt-only settings, or null when the entry is missing or the selection was closed.
            info = null;
            if (openVpnConfiguration.TwoFactorAuthenticatorType == OpenVPNTwoFactorAuthenticatorType.OTPQRCode &&
                openVpnConfiguration.AuthUserPass &&
                openVpnConfiguration.AuthStoreCredentials)
            {
                if (openVpnConfiguration.OTPSource == OpenVPNOTPSource.Credential)
                {
                    // An ID converting to Guid.Empty means choose at run time from the data source
                    // credential entries that UsesOTP accepts with linkable set, so selective
                    // types without their own key are left out of the list.
                    if (openVpnConfiguration.OTPConnectionID.ToGuid() == Guid.Empty)
                    {
                        Connection connection = SelectCredential(
                            EngineCurrencyManager.DataSourceEngine.FindConnections(ConnectionContent.Credentials)
                                .Where(c => OtpHelper.UsesOTP(c, true)).ToArray());

                        if (connection != null)
                        {
                            info = GetOTPInfo(connection.Credentials);
                        }
                    }
                    else
                    {
                        Connection connection =
                            EngineCurrencyManager.DataSourceEngine.FindConnection(openVpnConfiguration.OTPConnectionID);
                        if (connection != null)
                        {
                            info = GetOTPInfo(connection.Credentials);
                        }
                    }
                }
                else
                {
                    // Any OTP source other than a credential entry means the code is typed in at
                    // connection time.
                    info = new OTPInfo()
                    {
                        NeedsPrompt = true
                    };
                }

                return true;
            }

            return false;
        }

        private static bool TryGetOTPInfo(SophosVPNConfiguration sophosVpnConfiguration, out OTPInfo info)
        {
            // Same rules as the OpenVPN overload, applied to the Sophos configuration, which uses
            // the same authenticator type and OTP source enums.
            info = null;
            if (sophosVpnConfiguration.TwoFactorAuthenticatorType == OpenVPNTwoFactorAuthenticatorType.OTPQRCode &&
                sophosVpnConfiguration.AuthUserPass &&
                sophosVpnConfiguration.AuthStoreCredentials)
            {
                if (sophosVpnConfiguration.OTPSource == OpenVPNOTPSource.Credential)
                {
                    // Guid.Empty again means choose from the filtered data source credential list,
                    // while any other ID is looked up directly.
                    if (sophosVpnConfiguration.OTPConnectionID.ToGuid() == Guid.Empty)
                    {
                        Connection connection = SelectCredential(
                            EngineCurrencyManager.DataSourceEngine.FindConnections(ConnectionContent.Credentials)
                                .Where(c => OtpHelper.UsesOTP(c, true)).ToArray());

                        if (connection != null)
                        {
                            info = GetOTPInfo(connection.Credentials);
                        }
                    }
                    else
                    {
                        Connection connection =
                            EngineCurrencyManager.DataSourceEngine.FindConnection(sophosVpnConfiguration.OTPConnectionID);
                        if (connection != null)
                        {
                            info = GetOTPInfo(connection.Credentials);
                        }
                    }
                }
                else
                {
                    info = new OTPInfo()
                    {
                        NeedsPrompt = true
                    };
                }

                return true;
            }

            return false;
        }
    }
}
