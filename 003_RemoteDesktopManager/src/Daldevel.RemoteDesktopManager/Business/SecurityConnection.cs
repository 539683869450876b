using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The security part of an entry.
    /// </summary>
    [Serializable]
    public class SecurityConnection
    {
        #region Properties
        public AllowOffline AllowOffline { get; set; }

        public ConnectionPermission[] Permissions { get; set; } = new ConnectionPermission[0];

        public SecurityRoleOverride RoleOverride { get; set; }

        public SecurityRoleOverride ViewOverride { get; set; }

        public TemporaryAccessAuthorizer TemporaryAccessAuthorizer { get; set; }

        public string[] TemporaryAccessAuthorizerIDs { get; set; } = new string[0];

        public TemporaryAccessMode TemporaryAccessMode { get; set; }

        public bool CheckOutAutomatic { get; set; }

        public bool CheckOutCommentRequired { get; set; }

        public bool CheckOutRequired { get; set; }

        public SynchronizeDocumentToOfflineMode SynchronizeDocumentToOfflineMode { get; set; } = SynchronizeDocumentToOfflineMode.Inherited;
        #endregion

        public string[] ViewRoles { get; set; } = new string[0];

        public PermissionSecurityRoleInfo GetPermissions(SecurityRoleRight right)
        {
            var permission = (this.Permissions ?? new ConnectionPermission[0]).FirstOrDefault(p => p.Right == right);
            return permission == null
                ? new PermissionSecurityRoleInfo(right)
                : new PermissionSecurityRoleInfo(right) { Override = permission.Override, Roles = permission.Roles ?? new string[0] };
        }
    }
}
