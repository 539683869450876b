namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    /// <summary>
    /// The migration step for the one-time password settings of entries.
    /// </summary>
    public class MigrateEntryOTPSettingsAction : MigrateConnectionAction
    {
    }
}
