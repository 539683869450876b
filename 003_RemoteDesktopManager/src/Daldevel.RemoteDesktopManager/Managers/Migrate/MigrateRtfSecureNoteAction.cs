namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    /// <summary>
    /// The migration step for secure notes kept as RTF.
    /// </summary>
    public class MigrateRtfSecureNoteAction : MigrateConnectionAction
    {
    }
}
