namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    /// <summary>
    /// The migration step for office documents that were add-ons and are now built in.
    /// </summary>
    public class MigrateIntegratedOfficeDocumentAddOnsAction : MigrateConnectionAction
    {
    }
}
