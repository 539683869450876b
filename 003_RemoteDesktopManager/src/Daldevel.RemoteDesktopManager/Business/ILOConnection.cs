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

        public WebBrowserAuthenticationMode AuthenticationMode { get; set; }

        public int AutoFillDelay { get; set; }

        public bool AutomaticRefresh { get; set; }

        public int AutomaticRefreshTime { get; set; }

        public int DelayedRefreshTime { get; set; }

        public bool EnableAutoFillDelay { get; set; }

        public bool ShowFavicon { get; set; } = true;

        public bool ShowToolbar { get; set; } = true;

        public bool UrlEncodeBasicAuthentication { get; set; }

        public string WebBrowserUrl { get; set; }

        public bool AutoFillLogin { get; set; }

        public bool CanAutoFill => this.AutoFillLogin && !string.IsNullOrEmpty(this.WebBrowserUserName);

        public string WebBrowserDomain { get; set; }

        public string WebBrowserPassword { get; set; }

        public string WebBrowserUserName { get; set; }
    }
}
