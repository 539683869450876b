namespace Daldevel.RemoteDesktopManager.Business
{
    public interface IWebConnection
    {
        string OTPAccount { get; }

        string OTPApplication { get; }

        OTPCodeSize OTPCodeSize { get; }

        string OTPCredentialId { get; }

        OTPHashAlgorithm OTPHashAlgorithm { get; }

        string OTPKey { get; }

        string OTPPrivateVaultSearchString { get; }

        int OTPTimeStep { get; }

        WebBrowserAuthenticationMode AuthenticationMode { get; }

        int AutoFillDelay { get; }

        bool AutoFillLogin { get; }

        bool AutomaticRefresh { get; }

        int AutomaticRefreshTime { get; }

        bool CanAutoFill { get; }

        int DelayedRefreshTime { get; }

        bool EnableAutoFillDelay { get; }

        bool ShowFavicon { get; }

        bool ShowToolbar { get; }

        bool UrlEncodeBasicAuthentication { get; }

        string WebBrowserDomain { get; }

        string WebBrowserPassword { get; }

        string WebBrowserUrl { get; }

        string WebBrowserUserName { get; }
    }
}
