using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The information lines of an entry, by label, as a report lists them.
    /// </summary>
    public class ConnectionInformation
    {
        #region Properties
        public Dictionary<string, string> Items { get; } = new Dictionary<string, string>();
        #endregion

        #region Methods
        public Dictionary<string, string> GetAll()
        {
            return this.Items;
        }
        #endregion
    }
}
