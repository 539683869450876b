using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The PuTTY (SSH tunnel) settings of an entry.
    /// </summary>
    [Serializable]
    public class PuttyConnection
    {
        #region Properties
        public string PrivateKeyData { get; set; }

        public string PrivateKeyFileName { get; set; }

        public string PrivateKeyPassPhrase { get; set; }

        public bool PrivateKeyPromptForPassPhrase { get; set; }

        public PrivateKeyType PrivateKeyType { get; set; }
        #endregion

        #region Methods
        public void SetPrivateKey(DataPrivateKey privateKey)
        {
            if (privateKey == null)
            {
                return;
            }

            this.PrivateKeyType = privateKey.Type;
            this.PrivateKeyData = privateKey.Data;
            this.PrivateKeyFileName = privateKey.FileName;
            this.PrivateKeyPassPhrase = privateKey.PassPhrase;
            this.PrivateKeyPromptForPassPhrase = privateKey.PromptForPassPhrase;
        }

        /// <summary>
        /// The terminal settings that carry these PuTTY settings (an entry kept with its older PuTTY settings opens with the terminal).
        /// </summary>
        public TerminalConnection ToTerminalConnection()
        {
            return new TerminalConnection
            {
                PrivateKeyData = this.PrivateKeyData,
                PrivateKeyFileName = this.PrivateKeyFileName,
                PrivateKeyPassPhrase = this.PrivateKeyPassPhrase,
                PrivateKeyPromptForPassPhrase = this.PrivateKeyPromptForPassPhrase,
                PrivateKeyType = this.PrivateKeyType
            };
        }
        #endregion
    }
}
