using System;
using System.Net;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer
{
    /// <summary>
    /// What the Secret Server readers share: reading the errors that the web service gives, and asking for the two-factor security code.
    /// </summary>
    public static class SecretServerBusinessLogic
    {
        #region Methods
        public static bool GetSecurityCode(out string securityCode)
        {
            securityCode = UIService.ShowSecretServerTwoFactorLogin();

            return !string.IsNullOrEmpty(securityCode);
        }

        public static string GetSecretServerExceptionMessage(Exception exception)
        {
            if (exception is WebException webException && webException.Response is HttpWebResponse response)
            {
                return $"{(int)response.StatusCode} {response.StatusDescription}: {exception.Message}";
            }

            return exception?.Message ?? string.Empty;
        }

        public static void HandleSecretServerException(Exception exception)
        {
            LogManager.LogSilentError(exception);
            UIService.ShowErrorMessage(GetSecretServerExceptionMessage(exception));
        }

        public static SecretServerResult ValidateResult(string[] errors, string logSourceName)
        {
            if (errors == null || errors.Length == 0)
            {
                return SecretServerResult.Success;
            }

            var result = SecretServerResult.UnknownError;
            foreach (var error in errors)
            {
                LogManager.LogInfo($"{logSourceName}::{error}");

                if (Contains(error, "security code") || (IsTwoFactorError(error) && (Contains(error, "invalid") || Contains(error, "failed"))))
                {
                    return SecretServerResult.SecretServerSecurityCodeValidationFailed;
                }

                if (IsTwoFactorError(error))
                {
                    result = SecretServerResult.TwoFactorCodeRequired;
                }
                else if (result == SecretServerResult.UnknownError && Contains(error, "access denied"))
                {
                    result = SecretServerResult.AccessDenied;
                }
                else if (result == SecretServerResult.UnknownError && string.CompareOrdinal(error, "Login failed.") == 0)
                {
                    result = SecretServerResult.LoginFailed;
                }
            }

            return result;
        }

        private static bool Contains(string value, string part)
        {
            return value != null && value.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static bool IsTwoFactorError(string error)
        {
            return Contains(error, "two factor") || Contains(error, "two-factor");
        }
        #endregion
    }
}
