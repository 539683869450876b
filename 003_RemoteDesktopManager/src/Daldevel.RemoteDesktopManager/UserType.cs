namespace Daldevel.RemoteDesktopManager
{
    public enum UserType
    {
        Admin,
        Administrator,
        Standard,
        Restricted,
        Custom,
        CustomUser,
        Read,
        RegularUser,
        User,
        Write
    }
}
