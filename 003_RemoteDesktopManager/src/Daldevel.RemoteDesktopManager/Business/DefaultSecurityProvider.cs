using System;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The security provider of a data source that doesn't encrypt its entries: data is kept as it is.
    /// </summary>
    public class DefaultSecurityProvider : ISecurityProvider
    {
        #region Constants
        public const string ProviderName = "Default";
        #endregion

        #region Properties
        public string Name => ProviderName;
        #endregion

        #region Methods
        public string Decrypt(BaseConnectionDataSource dataSource, Guid connectionID, string data)
        {
            return data;
        }
        #endregion
    }
}
