using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The private vault entry that a search string found.
    /// </summary>
    public class PrivateSearchStringResult
    {
        #region Fields
        private readonly string connectionID;
        #endregion

        #region Constructors
        public PrivateSearchStringResult(string connectionID)
        {
            this.connectionID = connectionID;
        }
        #endregion

        #region Methods
        public string GetConnectionID()
        {
            return this.connectionID;
        }

        /// <summary>
        /// The ID of the entry found; when none was found, an empty GUID if <paramref name="emptyIfNotFound"/>, else null.
        /// </summary>
        public string GetConnectionID(bool emptyIfNotFound)
        {
            if (string.IsNullOrEmpty(this.connectionID) && emptyIfNotFound)
            {
                return Guid.Empty.ToString();
            }

            return this.connectionID;
        }
        #endregion
    }
}
