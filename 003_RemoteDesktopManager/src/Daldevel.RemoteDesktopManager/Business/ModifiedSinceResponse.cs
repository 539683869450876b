namespace Daldevel.RemoteDesktopManager.Business
{
    public class ModifiedSinceResponse
    {
    }
}
