namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Who holds a right that an entry or the data source inherits, and where it comes from.
    /// </summary>
    public class InheritedRoleInfo
    {
        #region Constructors
        public InheritedRoleInfo(string roles, string inheritedFrom)
        {
            this.Roles = roles;
            this.InheritedFrom = inheritedFrom;
        }

        public InheritedRoleInfo(SecurityRoleOverride roleOverride, string inheritedFrom)
        {
            this.Override = roleOverride;
            this.Roles = roleOverride.ToString();
            this.InheritedFrom = inheritedFrom;
        }
        #endregion

        #region Properties
        public static InheritedRoleInfo Empty => new InheritedRoleInfo(string.Empty, string.Empty);

        public string InheritedFrom { get; }

        public SecurityRoleOverride Override { get; } = SecurityRoleOverride.Role;

        public string Roles { get; }
        #endregion
    }
}
