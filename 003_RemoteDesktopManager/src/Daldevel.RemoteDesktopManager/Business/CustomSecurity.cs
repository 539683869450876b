using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The rights given to a user beyond the roles.
    /// </summary>
    [Serializable]
    public class CustomSecurity
    {
        #region Constructors
        public CustomSecurity()
        {
        }

        /// <summary>
        /// A custom security whose rights (view details, informations and global logs, export, import, move, drag and drop) are all given or all taken.
        /// </summary>
        public CustomSecurity(bool allowAll)
        {
            this.AllowDragAndDrop = allowAll;
            this.CanExport = allowAll;
            this.CanImport = allowAll;
            this.CanMove = allowAll;
            this.CanViewDetails = allowAll;
            this.CanViewGlobalLogs = allowAll;
            this.CanViewInformations = allowAll;
        }
        #endregion

        #region Properties
        public OfflineMode OfflineMode { get; set; } = OfflineMode.All;

        [System.Xml.Serialization.XmlIgnore]
        public bool AllowOfflineMode => this.OfflineMode != OfflineMode.None && this.OfflineMode != OfflineMode.Disable;

        public bool AllowDragAndDrop { get; set; }

        public string AzureADFederation { get; set; }

        public bool CanExport { get; set; }

        public bool CanImport { get; set; }

        public bool CanMove { get; set; }

        public bool CanViewDetails { get; set; }

        public bool CanViewGlobalLogs { get; set; }

        public bool CanViewInformations { get; set; }

        public bool ContainedDatabaseUser { get; set; }

        public string[] CustomRoles { get; set; } = new string[0];

        public bool DenyAddInRoot { get; set; }

        public bool DisableSqlUserManagement { get; set; }

        public bool IntegratedSecurity { get; set; }

        public int SelectedDayOfWeek { get; set; }

        public TimeBasedConnectionUsageDays TimeBasedUsageDays { get; set; }

        public string TimeBasedUsageEndTime { get; set; }

        public TimeBasedConnectionUsageHours TimeBasedUsageHours { get; set; }

        public string TimeBasedUsageStartTime { get; set; }

        public TlsOption TlsOption { get; set; }
        #endregion

        #region Methods
        public CustomSecurity Clone()
        {
            var clone = (CustomSecurity)this.MemberwiseClone();
            clone.CustomRoles = (string[])this.CustomRoles?.Clone();
            return clone;
        }

        public string ToXml()
        {
            return Managers.SerializationManager.SaveObjectToString(this);
        }
        #endregion
    }
}
