using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Thrown when the user cancels a prompt that opening or resolving an entry needs.
    /// </summary>
    [Serializable]
    public class UserCancelConnectionException : Exception
    {
        #region Constructors
        public UserCancelConnectionException()
        {
        }

        public UserCancelConnectionException(string message) : base(message)
        {
        }
        #endregion
    }
}
