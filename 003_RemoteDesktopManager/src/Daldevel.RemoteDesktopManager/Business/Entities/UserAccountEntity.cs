using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The account settings of a user.
    /// </summary>
    [Serializable]
    public class UserAccountEntity
    {
        #region Properties
        public string ConnectionOverrides { get; set; }

        public DateTime CreationDate { get; set; }

        public string Email { get; set; }

        public string FullName { get; set; }

        public bool HasPrivateVault { get; set; }

        public Guid ID { get; set; }

        public DateTime ModifiedDate { get; set; }
        #endregion

        [System.Xml.Serialization.XmlIgnore]
        public bool HasSpecificSettings => !string.IsNullOrEmpty(this.ConnectionOverrides);

        public bool UserMustChangePasswordAtNextLogon { get; set; }
    }
}
