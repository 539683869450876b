using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A user and whether a licence is assigned to it.
    /// </summary>
    public class LicenseAssignmentEntity
    {
        public string Description { get; set; }

        public bool HasActiveLicenseForSameProduct { get; set; }

        public bool IsAdministrator { get; set; }

        public bool IsMember { get; set; }

        public string Name { get; set; }

        public string Serial { get; set; }

        public Guid UserId { get; set; }
    }
}
