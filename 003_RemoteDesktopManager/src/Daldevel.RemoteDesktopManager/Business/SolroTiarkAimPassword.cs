namespace Daldevel.RemoteDesktopManager.Business
{
    public class SolroTiarkAimPassword
    {
    }
}
