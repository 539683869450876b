using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.RDMOProxy
{
    /// <summary>
    /// The web client of Remote Desktop Manager Online for a cloud data source, signed in as a user.
    /// </summary>
    public class RDMOClient : IRDMOClient
    {
        #region Constructors
        public RDMOClient(ICloudDataSource dataSource, string email)
        {
            this.DataSource = dataSource;
            this.Email = email;
        }
        #endregion

        #region Properties
        public ICloudDataSource DataSource { get; private set; }

        public string Email { get; private set; }
        #endregion
    }
}
