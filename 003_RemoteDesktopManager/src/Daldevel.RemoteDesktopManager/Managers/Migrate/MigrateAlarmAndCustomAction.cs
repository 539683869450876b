namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    /// <summary>
    /// The migration step for alarm and custom entries.
    /// </summary>
    public class MigrateAlarmAndCustomAction : MigrateConnectionAction
    {
    }
}
