using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The security providers by name.
    /// </summary>
    public static class SecurityProviderManager
    {
        #region Methods
        /// <summary>
        /// The provider of that name; the default provider when the name is unknown and <paramref name="defaultIfNotFound"/>, else null.
        /// </summary>
        public static ISecurityProvider FindSecurityProvider(string name, bool defaultIfNotFound)
        {
            if (name == SharedPasswordSecurityProvider.ProviderName)
            {
                return new SharedPasswordSecurityProvider(null);
            }

            return name == DefaultSecurityProvider.ProviderName || defaultIfNotFound ? new DefaultSecurityProvider() : null;
        }
        #endregion
    }
}
