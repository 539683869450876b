namespace Daldevel.RemoteDesktopManager.Business
{
    public enum PasswordListSortPriority
    {
        User,
        Description,
        Host,
    }
}
