namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ITunnelblickService : IService
    {
        #region methods

        #region public

        #region Connect

        /// <summary>
        /// Connects the specified configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="autofillCredentials">if set to <c>true</c> [autofill credentials].</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="autofillPassphrase">if set to <c>true</c> [autofill passphrase].</param>
        /// <param name="passphrase">The passphrase.</param>
        bool Connect(string configuration, bool autofillCredentials, string username, string password,
            bool autofillPassphrase, string passphrase);

        #endregion

        #region Disconnect

        /// <summary>
        /// Disconnects the specified configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        bool Disconnect(string configuration);

        #endregion

        #endregion

        #endregion
    }
}
