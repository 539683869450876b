using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The SQL Server permissions of a database user: the roles the user is in and the permissions granted or denied.
    /// </summary>
    [Serializable]
    public class SQLPermissionEntity
    {
        public SQLPermissionGrantEntity[] Grants { get; set; }

        public SQLPermissionRoleEntity[] Roles { get; set; }
    }
}
