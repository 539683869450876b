using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The answer of Remote Desktop Manager Online to a login: the messages it has for the user.
    /// </summary>
    [Serializable]
    public class RDMOLoginEntity
    {
        #region Properties
        public string[] Messages { get; set; } = new string[0];
        #endregion
    }
}
