using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The root of the data source's tree, which holds the data source rights set at the root.
    /// </summary>
    [Serializable]
    public class RootConnection
    {
        #region Properties
        public DataSourcePermission[] DataSourcePermissions { get; set; } = new DataSourcePermission[0];
        #endregion

        #region Methods
        public PermissionDataSourceSecurityRoleInfo GetPermissions(SecurityRoleDataSourceRight right)
        {
            var permission = (this.DataSourcePermissions ?? new DataSourcePermission[0]).FirstOrDefault(p => p.Right == right);
            return permission == null
                ? new PermissionDataSourceSecurityRoleInfo(right)
                : new PermissionDataSourceSecurityRoleInfo(right) { Override = permission.Override, Roles = permission.Roles ?? new string[0] };
        }

        public void SetPermissions(PermissionDataSourceSecurityRoleInfo info)
        {
            var permissions = (this.DataSourcePermissions ?? new DataSourcePermission[0]).Where(p => p.Right != info.Right).ToList();
            permissions.Add(new DataSourcePermission { Right = info.Right, Override = info.Override, Roles = info.Roles ?? new string[0] });
            this.DataSourcePermissions = permissions.ToArray();
        }
        #endregion
    }
}
