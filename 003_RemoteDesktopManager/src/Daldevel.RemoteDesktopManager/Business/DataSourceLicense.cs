using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A licence kept in the data source, with the number of users it may be assigned to.
    /// </summary>
    [Serializable]
    public class DataSourceLicense
    {
        #region Constructors
        public DataSourceLicense()
        {
        }

        public DataSourceLicense(string serial)
        {
            this.Serial = serial;
        }
        #endregion

        #region Properties
        public int Count { get; set; }

        public Guid ID { get; set; } = Guid.NewGuid();

        public bool IsAutoAssigned { get; set; }

        /// <summary>
        /// Whether the licence has no user limit.
        /// </summary>
        public bool IsInfinit { get; set; }

        public bool IsModule { get; set; }

        public string LicenseDescription { get; set; }

        public int MaximumUsers => this.Count;

        public string Serial { get; set; }
        #endregion
    }
}
