using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The rights given to a user beyond the roles.
    /// </summary>
    [Serializable]
    public class CustomSecurity
    {
        #region Properties
        public OfflineMode OfflineMode { get; set; } = OfflineMode.All;
        #endregion
    }
}
