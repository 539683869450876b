using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class SQLPermissionRoleEntity
    {
        public string Role { get; set; }

        public string Username { get; set; }
    }
}
