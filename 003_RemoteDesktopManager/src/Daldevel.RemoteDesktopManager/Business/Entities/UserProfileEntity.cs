using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The profile of a user: their name, department and how to reach them.
    /// </summary>
    [Serializable]
    public class UserProfileEntity
    {
        public string CellPhone { get; set; }

        public string Department { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public Guid ID { get; set; }

        public DateTime CreationDate { get; set; }

        public Guid UserID { get; set; }
    }
}
