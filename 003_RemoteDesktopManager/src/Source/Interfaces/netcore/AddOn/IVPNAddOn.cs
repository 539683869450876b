namespace RemoteDesktopManager.AddOn
{
    public interface IVPNAddOn : IAddOn
    {
        /// <summary>
        /// Indicate that this component supports Host, Domain, UserName and Password
        /// </summary>
        bool SupportCredentials { get; }

        /// <summary>
        /// Get the svg name in the OutputDir configure in the add on configuration.
        /// </summary>
        string SvgName { get; }

        /// <summary>
        /// Launch the close action about VPN Add on component extension
        /// </summary>
        /// <param name="vpnName">The name of VPN to close</param>
        /// <param name="parameters">Usefull when has multiple way for an application to connect to multiple VPN provider. Use to differentiate component</param>
        bool Close(string vpnName, string parameters);

        /// <summary>
        /// Launch the action indicate with secondparameter about VPN Add on component extension
        /// </summary>
        /// <param name="parameters">Usefull when has multiple way for an application to connect to multiple VPN provider. Use to differentiate component</param>
        /// <returns>Retrun the secified domain</returns>
        string GetDomain(string parameters);

        /// <summary>
        /// Launch the action indicate with secondparameter about VPN Add on component extension
        /// </summary>
        /// <param name="parameters">Usefull when has multiple way for an application to connect to multiple VPN provider. Use to differentiate component</param>
        /// <returns>Retrun the secified hostname</returns>
        string GetHost(string parameters);

        /// <summary>
        /// Launch the action indicate with secondparameter about VPN Add on component extension
        /// </summary>
        /// <param name="parameters">Usefull when has multiple way for an application to connect to multiple VPN provider. Use to differentiate component</param>
        /// <returns>Retrun the secified password</returns>
        string GetPassword(string parameters);

        /// <summary>
        /// Launch the action indicate with secondparameter about VPN Add on component extension
        /// </summary>
        /// <param name="parameters">Usefull when has multiple way for an application to connect to multiple VPN provider. Use to differentiate component</param>
        /// <returns>Retrun the secified username</returns>
        string GetUserName(string parameters);

        /// <summary>
        /// Launch the Open action about VPN Add on component extension
        /// </summary>
        /// <param name="parameters">Usefull when has multiple way for an application to connect to multiple VPN provider. Use to differentiate component</param>
        /// <param name="oneTimePassword">To use in case oneTimePassword is maintain by RDM</param>
        /// <returns>The result of the open action</returns>
        VPNOpenResult Open(string parameters, string oneTimePassword);

        /// <summary>
        /// Add or change if exist the domain.
        /// </summary>
        string SetDomain(string parameters, string domain);

        /// <summary>
        /// Add or change if exist the host.
        /// </summary>
        string SetHost(string parameters, string host);

        /// <summary>
        /// Add or change if exist the password.
        /// </summary>
        string SetPassword(string parameters, string password);

        /// <summary>
        /// Add or change if exist the user name.
        /// </summary>
        string SetUserName(string parameters, string userName);
    }

    public enum OpenVPNCredentialTypes
    {
        Authentication = 0,
        Key = 1,
    }
}
