namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    /// <summary>
    /// The migration step for sessions that were add-ons and are now built in.
    /// </summary>
    public class MigrateIntegratedSessionAddOnsAction : MigrateConnectionAction
    {
    }
}
