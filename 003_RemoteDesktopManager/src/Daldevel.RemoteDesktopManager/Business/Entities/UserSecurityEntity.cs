using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The security record of a user.
    /// </summary>
    [Serializable]
    public class UserSecurityEntity
    {
        #region Properties
        public Guid ID { get; set; }

        public bool CanAdd { get; set; }

        public bool CanDelete { get; set; }

        public bool CanEdit { get; set; }

        public CustomSecurity CustomSecurityEntity { get; set; } = new CustomSecurity();

        public bool IsAdministrator { get; set; }

        public string LoginEmail { get; set; }
        #endregion

        public ServerUserType ServerUserType { get; set; }

        public string Name { get; set; }

        public string[] Roles { get; set; } = new string[0];

        public ServerUserType? AuthenticationType { get; set; }

        /// <summary>
        /// The custom security of the user, as XML.
        /// </summary>
        public string CustomSecurity { get; set; }

        public bool HasAccessCli { get; set; } = true;

        public bool HasAccessLauncher { get; set; } = true;

        public bool HasAccessRDM { get; set; } = true;

        public bool HasAccessWeb { get; set; } = true;

        public bool HasAccessWebLogin { get; set; } = true;

        public bool IsEnabled { get; set; } = true;

        [System.Xml.Serialization.XmlIgnore]
        public bool IsServerUserTypeAssumed => !this.AuthenticationType.HasValue;

        public Repository[] Repositories { get; set; } = new Repository[0];

        [System.Xml.Serialization.XmlIgnore]
        public string RepositoryNames => string.Join(", ", (this.Repositories ?? new Repository[0]).Select(r => r.Name));

        [System.Xml.Serialization.XmlIgnore]
        public string RoleNames => string.Join(", ", this.Roles ?? new string[0]);

        public UserSerial[] Serials { get; set; } = new UserSerial[0];

        [System.Xml.Serialization.XmlIgnore]
        public string ServerUserTypeString => Kernel.LocalizationService.GetEnumText(this.ServerUserType);

        public UserLicenceTypeMode UserLicenceType { get; set; }

        public UserType UserType { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string UserTypeString => Kernel.LocalizationService.GetEnumText(this.UserType);

        public CustomSecurity GetCustomSecurityObject()
        {
            if (string.IsNullOrEmpty(this.CustomSecurity))
            {
                return this.CustomSecurityEntity ?? new CustomSecurity();
            }

            return Managers.SerializationManager.LoadObjectFromString<CustomSecurity>(this.CustomSecurity, false) ?? new CustomSecurity();
        }

        public Repository[] GetRepositories()
        {
            return this.Repositories ?? new Repository[0];
        }

        public void SaveRepositories(RepositoryEntity[] repositories)
        {
            this.Repositories = (repositories ?? new RepositoryEntity[0]).Select(r => new Repository { ID = r.ID, Name = r.Name }).ToArray();
        }

        public void SaveSerials(UserSerial[] serials)
        {
            this.Serials = serials ?? new UserSerial[0];
        }
    }
}
