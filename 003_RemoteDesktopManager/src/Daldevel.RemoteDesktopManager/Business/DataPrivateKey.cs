using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A private key of an entry: its kind, its data or file, and its passphrase.
    /// </summary>
    [Serializable]
    public class DataPrivateKey
    {
        public string Data { get; set; }

        public string PrivateKeyConnectionID { get; set; }

        public string PrivateKeyFileName { get => this.FileName; set => this.FileName = value; }

        public string PrivateKeyOverrideDomain { get; set; }

        public string PrivateKeyOverridePassword { get; set; }

        public string PrivateKeyOverrideUsername { get; set; }

        public string FileName { get; set; }

        public string PassPhrase { get; set; }

        public bool PromptForPassPhrase { get; set; }

        public PrivateKeyType Type { get; set; }

        [XmlIgnore]
        public string PrivateKeyData { get => this.Data; set => this.Data = value; }

        [XmlIgnore]
        public string PrivateKeyPassPhrase { get => this.PassPhrase; set => this.PassPhrase = value; }

        [XmlIgnore]
        public bool PrivateKeyPromptForPassPhrase { get => this.PromptForPassPhrase; set => this.PromptForPassPhrase = value; }

        [XmlIgnore]
        public PrivateKeyType PrivateKeyType { get => this.Type; set => this.Type = value; }
    }
}
