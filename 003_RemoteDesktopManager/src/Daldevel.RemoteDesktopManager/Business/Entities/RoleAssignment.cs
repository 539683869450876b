using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A user or role and whether it is a member of a role.
    /// </summary>
    public class RoleAssignment
    {
        public string FullName { get; set; }

        public Guid ID { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public Daldevel.Drawing.Image Image => this.IsAdministrator ? Managers.ImageResources.UserAdministratorSmall : Managers.ImageResources.UserSmall;

        public bool IsAdministrator { get; set; }

        public bool IsMember { get; set; }

        public string Name { get; set; }
    }
}
