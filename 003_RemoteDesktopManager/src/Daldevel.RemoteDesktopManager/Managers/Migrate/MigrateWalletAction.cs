namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    /// <summary>
    /// The migration step for wallet entries.
    /// </summary>
    public class MigrateWalletAction : MigrateConnectionAction
    {
    }
}
