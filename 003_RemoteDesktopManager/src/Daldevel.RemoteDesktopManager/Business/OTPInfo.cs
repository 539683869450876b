using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings that a time-based one-time password is computed from.
    /// </summary>
    [Serializable]
    public class OTPInfo
    {
        #region Properties
        public OTPCodeSize CodeSize { get; set; }

        public OTPHashAlgorithm HashAlgorithm { get; set; }

        public string Key { get; set; }

        public bool NeedsPrompt { get; set; }

        public string QRCodeAccountName { get; set; }

        public string QRCodeApplicationName { get; set; }

        public int TimeStep { get; set; }
        #endregion
    }
}
