namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    /// <summary>
    /// The migration step for Secret Server entries that used the SOAP interface.
    /// </summary>
    public class MigrateSecretServerSOAPAction : MigrateConnectionAction
    {
    }
}
