using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ILOConnection : IWebConnection
    {
        public string OTPAccount { get; set; }

        public string OTPApplication { get; set; }

        public OTPCodeSize OTPCodeSize { get; set; }

        public string OTPCredentialId { get; set; }

        public OTPHashAlgorithm OTPHashAlgorithm { get; set; }

        public string OTPKey { get; set; }

        public string OTPPrivateVaultSearchString { get; set; }

        public int OTPTimeStep { get; set; } = 30;
    }
}
