using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A role (user group) of the data source's security: a user record that other users are members of.
    /// </summary>
    [Serializable]
    public class RoleEntity : UserEntity
    {
        #region Properties
        public RoleType RoleType { get; set; } = RoleType.Custom;

        [System.Xml.Serialization.XmlIgnore]
        public EntityUIState UI { get; } = new EntityUIState();
        #endregion

        #region Methods
        public static new RoleEntity Create()
        {
            var role = new RoleEntity();
            role.UserSecurity.ID = Guid.NewGuid();
            role.UserAccount.ID = role.UserSecurity.ID;
            role.UserAccount.CreationDate = DateTime.Now;
            return role;
        }
        #endregion
    }
}
