using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The FTP and S3 settings of an entry.
    /// </summary>
    [Serializable]
    public class FtpConnection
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
        #endregion
    }
}
