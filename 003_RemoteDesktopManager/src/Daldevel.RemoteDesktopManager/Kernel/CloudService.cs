using Daldevel.IdentityModel;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.RDMOProxy;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The Daldevel account services: the authority to sign in to (production or test) and the authentication contexts and web clients that use it.
    /// </summary>
    public static class CloudService
    {
        #region Constants
        private const string ClientId = "remote-desktop-manager-linux";
        private const string ProductionAuthority = "https://login.vendor.example";
        private const string TestAuthority = "https://login.test.vendor.example";
        #endregion

        #region Methods
        public static DaldevelAuthenticationContext CreateAuthenticationContext(DaldevelLoginAuthenticationParameters parameters)
        {
            return new DaldevelAuthenticationContext(parameters ?? GetLoginParameters(), false);
        }

        public static DaldevelAuthenticationContext CreateAuthenticationContextWindowless(DaldevelLoginAuthenticationParameters parameters)
        {
            return new DaldevelAuthenticationContext(parameters ?? GetLoginParameters(), true);
        }

        public static IRDMOClient CreateWebClient(ICloudDataSource dataSource, string userName)
        {
            return new RDMOClient(dataSource, userName);
        }

        public static DaldevelLoginAuthenticationParameters GetLoginParameters()
        {
            return GetLoginParameters(true);
        }

        /// <summary>
        /// The sign-in parameters: the authority that the options give (CloudAuthority), else the maker's production or test one.
        /// </summary>
        public static DaldevelLoginAuthenticationParameters GetLoginParameters(bool forProduction)
        {
            var authority = OptionService.Options.CloudAuthority;
            return new DaldevelLoginAuthenticationParameters
            {
                Authority = !string.IsNullOrWhiteSpace(authority) ? authority.Trim() : forProduction ? ProductionAuthority : TestAuthority,
                ClientId = ClientId
            };
        }
        #endregion
    }
}
