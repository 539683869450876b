using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Resolves the credentials that a data source hands out itself, like the privileged accounts (PAM) of a Daldevel Server.
    /// </summary>
    public static class CredentialService
    {
        #region Methods
        /// <summary>
        /// The privileged account that the current data source checks out for <paramref name="owner"/>.
        /// Only a Daldevel Server data source holds privileged accounts; the other data sources have none to give.
        /// </summary>
        public static bool ResolvePamCredentials(Connection owner, out string username, out string password, out string domain)
        {
            username = null;
            password = null;
            domain = null;

            var dataSource = DataSourceService.DataSource as Business.DataSources.RDMSConnectionDataSource;
            if (owner == null || dataSource?.Client == null)
            {
                LogService.LogInfo("PAM credentials are only available from a signed-in Daldevel Server data source.");
                return false;
            }

            var credentials = dataSource.Client.GetPamCredentials(owner.ID);
            if (credentials == null || credentials.IsEmpty)
            {
                return false;
            }

            username = credentials.UserName;
            password = credentials.Password;
            domain = credentials.Domain;
            return true;
        }
        #endregion
    }
}
