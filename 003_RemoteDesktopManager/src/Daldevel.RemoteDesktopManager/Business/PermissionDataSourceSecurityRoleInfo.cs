namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A right on the data source: given, taken, inherited or held by the roles listed.
    /// </summary>
    public class PermissionDataSourceSecurityRoleInfo
    {
        #region Constructors
        public PermissionDataSourceSecurityRoleInfo(SecurityRoleDataSourceRight right)
        {
            this.Right = right;
        }
        #endregion

        #region Properties
        public SecurityRoleOverride Override { get; set; } = SecurityRoleOverride.Inherited;

        public SecurityRoleDataSourceRight Right { get; }

        public string[] Roles { get; set; } = new string[0];
        #endregion
    }
}
