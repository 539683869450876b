using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The settings that a new user starts with.
    /// </summary>
    [Serializable]
    public class UserInfoTemplate
    {
        public CustomSecurity CustomSecurity { get; set; }

        public string ID { get; set; }

        public UserLicenceTypeMode UserLicenceType { get; set; }

        public UserType UserType { get; set; }
    }
}
