using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A right on the data source, given or taken.
    /// </summary>
    [Serializable]
    public class DataSourcePermission
    {
        public SecurityRoleOverride Override { get; set; }

        public SecurityRoleDataSourceRight Right { get; set; }

        public string[] Roles { get; set; } = new string[0];
    }
}
