namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The sections of the data source settings.
    /// </summary>
    public enum DataSourceSettingsSections
    {
        Sessions,
        BackupSettings,
        SystemSettings,
    }
}
