using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Saves the user's overrides of entries to the string kept in his account settings.
    /// </summary>
    public static class ConnectionOverrideSaver
    {
        #region Constants
        private const string PassPhrase = "ConnectionOverrides";
        #endregion

        #region Methods
        public static string ToStringEncrypted(List<BaseConnectionOverride> connectionOverrides)
        {
            return UnsafeEncryptionUtils.GibberishAesEncrypt(JsonManager.SaveObjectToString(connectionOverrides ?? new List<BaseConnectionOverride>()), PassPhrase);
        }
        #endregion
    }
}
