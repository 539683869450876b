namespace Daldevel.RemoteDesktopManager.Business
{
    public class BaseTwoFactorDescriptor
    {
    }
}
