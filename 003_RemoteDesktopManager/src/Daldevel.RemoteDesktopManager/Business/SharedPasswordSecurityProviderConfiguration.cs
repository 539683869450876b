using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of a shared-passphrase security provider: the secret its passphrase is made from, and whether
    /// the user is asked for the passphrase instead.
    /// </summary>
    [Serializable]
    public class SharedPasswordSecurityProviderConfiguration
    {
        #region Constructors
        public SharedPasswordSecurityProviderConfiguration()
        {
        }

        public SharedPasswordSecurityProviderConfiguration(string passphraseSource, bool promptForPassphrase)
        {
            this.PassphraseSource = passphraseSource;
            this.PromptForPassphrase = promptForPassphrase;
        }
        #endregion

        #region Properties
        public string PassphraseSource { get; set; }

        public bool PromptForPassphrase { get; set; }
        #endregion
    }
}
