using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The overrides of entries that the user keeps for himself. Kept in memory unless a data source stores them.
    /// </summary>
    public class ConnectionOverrideSubDataSource : SubDataSource
    {
        #region Fields
        private readonly List<BaseConnectionOverride> connectionOverrides = new List<BaseConnectionOverride>();
        #endregion

        #region Properties
        public virtual bool AreSavedIndividually => false;

        public virtual bool IsImportSupported => true;
        #endregion

        #region Methods
        public virtual void AddConnectionOverride(BaseConnectionOverride connectionOverride)
        {
            this.connectionOverrides.RemoveAll(o => o.ConnectionID == connectionOverride.ConnectionID);
            this.connectionOverrides.Add(connectionOverride);
        }

        public virtual List<BaseConnectionOverride> GetConnectionOverrides()
        {
            return this.connectionOverrides.ToList();
        }

        public virtual string GetConnectionOverridesHash()
        {
            return string.Join(";", this.connectionOverrides.Select(o => o.ConnectionID.ToString()).OrderBy(id => id, StringComparer.Ordinal));
        }

        public virtual void RemoveConnectionOverride(BaseConnectionOverride connectionOverride)
        {
            this.connectionOverrides.RemoveAll(o => o.ConnectionID == connectionOverride.ConnectionID);
        }
        #endregion
    }
}
