using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A right on an entry, given to or taken from the roles listed.
    /// </summary>
    [Serializable]
    public class ConnectionPermission
    {
        public SecurityRoleOverride Override { get; set; }

        public SecurityRoleRight Right { get; set; }

        public string[] Roles { get; set; } = new string[0];
    }
}
