namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The security manager of the current data source, handed to the user and security management windows.
    /// </summary>
    public class DefaultSecurityManager : CurrentDataSourceSecurityManager
    {
    }
}
