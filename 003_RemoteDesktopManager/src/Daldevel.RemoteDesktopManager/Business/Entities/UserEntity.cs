namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [System.Serializable]
    public class UserEntity
    {
        public bool IsAdministrator { get; set; }

        public UserAccountEntity UserAccount { get; set; } = new UserAccountEntity();

        public UserSecurityEntity UserSecurity { get; set; } = new UserSecurityEntity();

        public UserProfileEntity UserProfile { get; set; } = new UserProfileEntity();

        [System.Xml.Serialization.XmlIgnore]
        public System.Guid ID => this.UserSecurity.ID;

        [System.Xml.Serialization.XmlIgnore]
        public Daldevel.Drawing.Image LargeImage => Managers.ImageResources.UserLarge;

        [System.Xml.Serialization.XmlIgnore]
        public Daldevel.Drawing.Image SmallImage => this.UserSecurity.IsAdministrator ? Managers.ImageResources.UserAdministratorSmall : Managers.ImageResources.UserSmall;

        public string[] RoleGroups { get; set; } = new string[0];

        public string[] Roles { get; set; } = new string[0];

        public bool SendEmailInvite { get; set; }

        /// <summary>
        /// A deep copy of the user, through its XML form.
        /// </summary>
        public object Clone()
        {
            return Managers.SerializationManager.LoadObjectFromString(Managers.SerializationManager.SaveObjectToString(this), this.GetType());
        }

        public static UserEntity Create()
        {
            var user = new UserEntity();
            user.UserSecurity.ID = System.Guid.NewGuid();
            user.UserAccount.ID = user.UserSecurity.ID;
            user.UserAccount.CreationDate = System.DateTime.Now;
            return user;
        }
    }
}
