using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Shorter forms of calls on a connection engine.
    /// </summary>
    public static class ConnectionEngineExtensions
    {
        #region Methods
        /// <summary>
        /// The root and the groups that the entry sits in, from the root down, its parent entry last.
        /// </summary>
        public static Connection[] GetInheritedGroups(this ConnectionEngine engine, Connection connection)
        {
            return engine.GetInheritedGroups(connection, true);
        }
        #endregion
    }
}
