using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Checks the code that the user gave for the second factor configured in a two-factor info.
    /// </summary>
    public static class TwoFactorService
    {
        #region Methods
        /// <summary>
        /// The code checked for a data source's own two-factor settings; Duo asks the Duo service that the data source names.
        /// </summary>
        public static bool ValidateDataSourceMode(TwoFactorInfo info, BaseConnectionDataSource dataSource)
        {
            if (info.AuthenticationType == TwoFactorAuthenticationType.Duo || info.AuthenticationType == TwoFactorAuthenticationType.DuoWeb)
            {
                DuoManager.SetSettings(dataSource.DuoIntegrationKey, dataSource.DuoSecretKey, dataSource.DuoApiHostname);
            }

            return ValidateServerMode(info);
        }

        /// <summary>
        /// The code checked by the kind of the second factor: a time-based code against the shared key, a YubiKey
        /// one-time password by its form, a Duo passcode by the Duo service; no second factor passes, any other kind fails.
        /// </summary>
        public static bool ValidateServerMode(TwoFactorInfo info)
        {
            switch (info.AuthenticationType)
            {
                case TwoFactorAuthenticationType.None:
                    return true;
                case TwoFactorAuthenticationType.Google:
                case TwoFactorAuthenticationType.GoogleAuthenticator:
                    return GoogleAuthenticatorManager.IsValid(info.Key, info.ValidationCode, 1);
                case TwoFactorAuthenticationType.Yubikey:
                    return YubikeyManager.ValidateKey(info.ValidationCode);
                case TwoFactorAuthenticationType.Duo:
                case TwoFactorAuthenticationType.DuoWeb:
                    return DuoManager.AuthenticationByPasscode(info.AccountName, info.ValidationCode, null, false)?.AuthenticationStatus == DuoAuthenticationStatus.Allow;
                default:
                    return false;
            }
        }
        #endregion
    }
}
