namespace Daldevel.RemoteDesktopManager.Business
{
    public class PassPortalRequestUserResult
    {
    }
}
