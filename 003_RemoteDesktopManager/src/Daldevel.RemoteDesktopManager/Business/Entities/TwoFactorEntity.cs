using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A user's second factor as the server keeps it: for Duo, the enrolment state and the devices.
    /// </summary>
    public class TwoFactorEntity
    {
        #region Properties
        public List<DuoDevice> DuoDevices { get; set; } = new List<DuoDevice>();

        public string DuoEnrollUrl { get; set; }

        public bool DuoIsNotEnroled { get; set; }
        #endregion
    }
}
