using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The one-time password settings of an entry: where its key comes from, or the key itself.
    /// </summary>
    [Serializable]
    public class OTPConnection
    {
        public OTPCodeSize CodeSize { get; set; }

        public OTPCombineMode CombineMode { get; set; }

        public string ConnectionID { get; set; }

        public OTPHashAlgorithm HashAlgorithm { get; set; }

        public string Key { get; set; }

        public string PrivateVaultSearchString { get; set; }

        public string QRCodeAccountName { get; set; }

        public string QRCodeApplicationName { get; set; }

        public CredentialSourceMode SourceMode { get; set; } = CredentialSourceMode.Inherit;

        public int TimeStep { get; set; } = 30;
    }
}
