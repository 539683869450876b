namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a web entry signs in: through the page (auto-fill), or with HTTP basic authentication in the address.
    /// </summary>
    public enum WebBrowserAuthenticationMode
    {
        Default,
        BasicAuth
    }
}
