namespace Daldevel.RemoteDesktopManager
{
    public enum PermissionRightValue
    {
        Default,
        Allowed,
        Forbidden,
        Enabled,
        Yes,
        No,
        True,
        False,
        Inherit,
        InheritFromParent,
        NotSet
    }
}
