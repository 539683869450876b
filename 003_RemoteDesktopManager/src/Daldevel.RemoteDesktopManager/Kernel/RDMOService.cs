using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.WebAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.RDMOProxy;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The session of Remote Desktop Manager Online: signed in with the Daldevel account named in the options, silently with its refresh token when it can.
    /// </summary>
    public static class RDMOService
    {
        #region Fields
        private static string bearerToken;
        #endregion

        #region Properties
        public static bool DisableGoOfflineFromLucidLogin { get; set; }

        public static bool IsLogged => WebProxy != null;

        public static string LoggedUserName => WebProxy?.Email;

        public static IRDMOClient WebProxy { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// The names (URL-encoded) of the backup destinations of the signed-in account; null when not signed in or the backups can't be read.
        /// </summary>
        public static string[] GetBackupDataSources()
        {
            if (!IsLogged || !BackupService.EnsureReady())
            {
                return null;
            }

            try
            {
                return Directory.GetDirectories(BackupService.BackupDirectory).Select(Path.GetFileName).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).Select(Uri.EscapeDataString).ToArray();
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
                return null;
            }
        }

        public static bool Login(bool forcePromptLucid, bool isFirstLogin)
        {
            var username = OptionService.Options.DaldevelAccountUsername;

            if (!forcePromptLucid && !string.IsNullOrEmpty(username))
            {
                var refreshToken = LucidManager.GetRefreshToken(username);
                if (!string.IsNullOrEmpty(refreshToken))
                {
                    var (newRefreshToken, accessToken) = new WebAuthentication(CloudService.CreateAuthenticationContextWindowless(null)).RefreshTokenWithoutAuthenticationContext(refreshToken);
                    if (!string.IsNullOrEmpty(accessToken))
                    {
                        LucidManager.RemoveRefreshToken(username);
                        LucidManager.AddRefreshToken(username, newRefreshToken);
                        SetLogged(username, accessToken);
                        return true;
                    }
                }

                if (isFirstLogin)
                {
                    return false;
                }
            }

            var user = new WebAuthentication(CloudService.CreateAuthenticationContext(null)).Authenticate(username, true, new Dictionary<string, string>());
            if (user == null)
            {
                return false;
            }

            OptionService.Options.DaldevelAccountUsername = user.Username;
            SetLogged(user.Username, user.AccessToken);
            return true;
        }

        public static void Logout(bool reset)
        {
            if (reset && WebProxy != null)
            {
                LucidManager.RemoveRefreshToken(WebProxy.Email);
            }

            WebProxy = null;
            bearerToken = null;
        }

        public static void ProcessMessages(RDMOLoginEntity rdmoLoginInfo)
        {
            foreach (var message in rdmoLoginInfo?.Messages ?? new string[0])
            {
                if (!string.IsNullOrEmpty(message))
                {
                    UIService.ShowMessage(message);
                }
            }
        }

        /// <summary>
        /// Lets the user write a support ticket (its subject given) and sends it; false when he cancels or it could not be sent.
        /// </summary>
        public static bool OpenTicket(string subject)
        {
            var result = UIService.ShowRDMOSendSupportMessageView(new Business.EmailInfo { Subject = subject, From = WebProxy?.Email }, true);
            if (result == null || result.Canceled || result.EmailInfo == null)
            {
                return false;
            }

            try
            {
                CloudService.CreateAuthenticationContextWindowless(null).Put("api/v1/support-tickets", bearerToken, new
                {
                    result.EmailInfo.Subject,
                    result.EmailInfo.Body,
                    result.EmailInfo.From,
                    result.SendDataSourceInfo,
                    result.SendDiagnostic
                });
                return true;
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
                return false;
            }
        }

        public static bool SendSchemaMessage(string xml, string body = null)
        {
            if (!IsLogged)
            {
                return false;
            }

            try
            {
                CloudService.CreateAuthenticationContextWindowless(null).Put("api/v1/schema-messages", bearerToken, new { Schema = xml, Body = body });
                return true;
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
                return false;
            }
        }

        public static void ShowSaveResultError(SaveResult result, string details)
        {
            UIService.ShowErrorMessage(string.IsNullOrEmpty(details) ? result.ToString() : result + ": " + details);
        }

        public static RDMOSubscriptionType ToRDMOSubscriptionType(SubscriptionProductType subscriptionType)
        {
            return Enum.TryParse(subscriptionType.ToString(), out RDMOSubscriptionType result) ? result : RDMOSubscriptionType.None;
        }

        private static void SetLogged(string email, string accessToken)
        {
            bearerToken = accessToken;
            WebProxy = CloudService.CreateWebClient(null, email);
        }
        #endregion
    }
}
