namespace Daldevel.RemoteDesktopManager.Business
{
    public class KeePassSettings
    {
    }
}
