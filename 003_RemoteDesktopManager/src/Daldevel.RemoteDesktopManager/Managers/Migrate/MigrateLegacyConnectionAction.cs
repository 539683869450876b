namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    /// <summary>
    /// The migration step for entries saved in the legacy format.
    /// </summary>
    public class MigrateLegacyConnectionAction : MigrateConnectionAction
    {
    }
}
