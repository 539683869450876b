using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    /// <summary>
    /// One step of the data migration: brings entries to the next data version and saves those it changed.
    /// </summary>
    public class MigrateConnectionAction
    {
        #region Methods
        public virtual bool Migrate(Connection connection)
        {
            return false;
        }

        public virtual bool Migrate(ConnectionEngine engine, Connection[] connections)
        {
            var hasChanged = false;
            if (connections == null)
            {
                return false;
            }

            foreach (var connection in connections)
            {
                if (connection == null || !this.Migrate(connection))
                {
                    continue;
                }

                hasChanged = true;
                engine?.SaveConnection(connection);
            }

            return hasChanged;
        }
        #endregion
    }
}
