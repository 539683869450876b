namespace Daldevel.RemoteDesktopManager.Business.Interfaces
{
    /// <summary>
    /// Holds the data source rights: who may do what on the data source.
    /// </summary>
    public interface IPermissionsProvider
    {
        PermissionDataSourceSecurityRoleInfo GetPermissions(SecurityRoleDataSourceRight right);

        void SetPermissions(PermissionDataSourceSecurityRoleInfo info);
    }
}
