using System.Linq;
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
        #region Properties
        public static BaseTwoFactorDescriptor[] Descriptors { get; } =
        {
            new BaseTwoFactorDescriptor(),
            new EmailTwoFactorDescriptor(),
            new GoogleAuthenticatorTwoFactorDescriptor(),
            new YubikeyTwoFactorDescriptor(),
            new SmsTwoFactorDescriptor(),
            new DuoTwoFactorDescriptor(),
            new ThalesTwoFactorDescriptor()
        };
        #endregion

        #region Methods
        /// <summary>
        /// The descriptor of a kind of second factor; the other names of a kind (GoogleAuthenticator, DuoWeb, EMail) find the same one.
        /// </summary>
        public static BaseTwoFactorDescriptor Find(TwoFactorAuthenticationType authenticationType)
        {
            switch (authenticationType)
            {
                case TwoFactorAuthenticationType.GoogleAuthenticator:
                    authenticationType = TwoFactorAuthenticationType.Google;
                    break;
                case TwoFactorAuthenticationType.DuoWeb:
                    authenticationType = TwoFactorAuthenticationType.Duo;
                    break;
                case TwoFactorAuthenticationType.EMail:
                    authenticationType = TwoFactorAuthenticationType.Email;
                    break;
            }

            return Descriptors.FirstOrDefault(d => d.AuthenticationType == authenticationType);
        }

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
