using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The rights (view, add, edit, delete) of a user on the entries of a security group.
    /// </summary>
    public class SecurityGroupAssignment
    {
        public bool Add { get; set; }

        public bool Delete { get; set; }

        public bool Edit { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public Daldevel.Drawing.Image Image => this.IsAdministrator ? Managers.ImageResources.UserAdministratorSmall : Managers.ImageResources.UserSmall;

        public bool IsAdministrator { get; set; }

        public string Name { get; set; }

        public Guid UserId { get; set; }

        public bool View { get; set; }
    }
}
