using System;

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
        #endregion
    }
}
