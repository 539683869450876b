using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Locks the application: the main window is locked until the user unlocks it.
    /// </summary>
    public static class LockService
    {
        #region Properties
        public static bool CanLockWithApplicationPassword => OptionService.Options.ApplicationPasswordEncrypt && !string.IsNullOrEmpty(OptionService.Options.ApplicationPassword.FromSecureString());

        public static bool IsLocked { get; private set; }
        #endregion

        #region Methods
        public static bool EnsureApplicationUnlocked(string password)
        {
            if (CanLockWithApplicationPassword && !string.Equals(password, OptionService.Options.ApplicationPassword.FromSecureString(), System.StringComparison.Ordinal))
            {
                return false;
            }

            IsLocked = false;
            return true;
        }

        public static void Lock(bool showUnlockPrompt = true, bool minimized = false)
        {
            if (IsLocked)
            {
                return;
            }

            IsLocked = true;
            UIService.LockUI();

            if (showUnlockPrompt && !minimized)
            {
                Unlock();
            }
        }

        public static bool Unlock()
        {
            if (IsLocked && UIService.UnlockUI())
            {
                IsLocked = false;
            }

            return !IsLocked;
        }
        #endregion

        public static bool CanLockWithGoogleAuthenticator => !string.IsNullOrEmpty(GoogleAuthenticatorKey);

        /// <summary>
        /// Whether the application is unlocked with the session of the operating system user rather than a password of its own.
        /// </summary>
        public static bool CanLockWithWindowsPassword => OptionService.Options.ApplicationPasswordIntegrated;

        public static bool CanLockWithYubikey => !string.IsNullOrEmpty(Yubikey);

        public static string GoogleAuthenticatorKey
        {
            get => OptionService.Options.LockGoogleAuthenticatorKey ?? string.Empty;
            set => OptionService.Options.LockGoogleAuthenticatorKey = value;
        }

        public static string Yubikey
        {
            get => OptionService.Options.LockYubikey ?? string.Empty;
            set => OptionService.Options.LockYubikey = value;
        }

        public static void ClearApplicationLogon()
        {
            OptionService.Options.ApplicationPassword = string.Empty.ToSecureString();
            OptionService.Options.ApplicationPasswordEncrypt = false;
            OptionService.Options.ApplicationPasswordIntegrated = false;
            OptionService.Options.EncryptionInfo = null;
        }

        public static void SaveApplicationLogon(string password, int iterations)
        {
            OptionService.Options.ApplicationPassword = (password ?? string.Empty).ToSecureString();
            UnsafeEncryptionService.GenerateEncryptionInfo(password, iterations);
        }

        /// <summary>
        /// The application is locked with the session of the operating system user: its password is made from the user and machine names.
        /// </summary>
        public static void SaveIntegratedFlag()
        {
            OptionService.Options.ApplicationPassword = UnsafeEncryptionService.CreateHash(System.Environment.UserName + "@" + System.Environment.MachineName).ToSecureString();
            OptionService.Options.ApplicationPasswordEncrypt = true;
            OptionService.Options.ApplicationPasswordIntegrated = true;
        }
    }
}
