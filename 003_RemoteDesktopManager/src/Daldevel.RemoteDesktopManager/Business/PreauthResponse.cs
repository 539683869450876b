using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Duo's answer to a pre-authentication: whether the user may, must enrol, or must pass a second factor, and with which devices.
    /// </summary>
    public class PreauthResponse
    {
        #region Properties
        public List<DuoDevice> Devices { get; set; } = new List<DuoDevice>();

        public DuoPreAuthResult DuoPreAuthResult { get; set; }

        public string EnrollPortalUrl { get; set; }

        public DuoStatus Status { get; set; }
        #endregion
    }
}
