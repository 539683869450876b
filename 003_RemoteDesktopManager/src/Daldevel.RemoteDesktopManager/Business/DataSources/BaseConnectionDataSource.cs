using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// A place where entries are kept, as listed in the options.
    /// </summary>
    [Serializable]
    public class BaseConnectionDataSource
    {
        #region Properties
        public Guid ID { get; set; } = Guid.NewGuid();
        #endregion
    }
}
