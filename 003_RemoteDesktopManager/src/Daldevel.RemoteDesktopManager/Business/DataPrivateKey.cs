using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A private key of an entry: its kind, its data or file, and its passphrase.
    /// </summary>
    [Serializable]
    public class DataPrivateKey
    {
        public string Data { get; set; }

        public string FileName { get; set; }

        public string PassPhrase { get; set; }

        public bool PromptForPassPhrase { get; set; }

        public PrivateKeyType Type { get; set; }
    }
}
