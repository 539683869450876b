using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The account settings of a user.
    /// </summary>
    [Serializable]
    public class UserAccountEntity
    {
        #region Properties
        public string ConnectionOverrides { get; set; }
        #endregion
    }
}
