using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class WebConnection : IWebConnection
    {
        public string OTPAccount { get; set; }

        public string OTPApplication { get; set; }

        public OTPCodeSize OTPCodeSize { get; set; }

        public string OTPCredentialId { get; set; }

        public OTPHashAlgorithm OTPHashAlgorithm { get; set; }

        public string OTPKey { get; set; }

        public string OTPPrivateVaultSearchString { get; set; }

        public int OTPTimeStep { get; set; } = 30;

        public bool AutoFillLogin { get; set; }

        public BrowserExtensionLinkerCompareType BrowserExtensionLinkerCompareType { get; set; }

        public bool ClearCache { get; set; }

        public WebCustomAutoFillHtmlItem[] CustomAutoFillHtmlItems { get; set; }

        public string Domain { get; set; }

        public string DomainControlId { get; set; }

        public bool EnableWebBrowserExtension { get; set; }

        public string OTPControlId { get; set; }

        public string Password { get; set; }

        public string PasswordControlId { get; set; }

        public bool PrivateSession { get; set; }

        public string SubmitControlId { get; set; }

        public bool UseRegularExpression { get; set; }

        public string UserName { get; set; }

        public string UserNameControlId { get; set; }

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

        public bool CanAutoFill => this.AutoFillLogin && !string.IsNullOrEmpty(this.UserName);

        public string WebBrowserDomain => this.Domain;

        public string WebBrowserPassword => this.Password;

        public string WebBrowserUserName => this.UserName;
    }
}
