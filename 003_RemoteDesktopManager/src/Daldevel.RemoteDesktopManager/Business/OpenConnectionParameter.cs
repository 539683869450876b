namespace Daldevel.RemoteDesktopManager.Business
{
    public class OpenConnectionParameter
    {
    }
}
