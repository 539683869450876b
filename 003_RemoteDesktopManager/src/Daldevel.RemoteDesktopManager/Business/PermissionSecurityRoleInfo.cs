namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A right on an entry: given, taken, inherited or held by the roles listed.
    /// </summary>
    public class PermissionSecurityRoleInfo
    {
        #region Constructors
        public PermissionSecurityRoleInfo(SecurityRoleRight right)
        {
            this.Right = right;
        }
        #endregion

        #region Properties
        public SecurityRoleOverride Override { get; set; } = SecurityRoleOverride.Inherited;

        public SecurityRoleRight Right { get; }

        public string[] Roles { get; set; } = new string[0];
        #endregion
    }
}
