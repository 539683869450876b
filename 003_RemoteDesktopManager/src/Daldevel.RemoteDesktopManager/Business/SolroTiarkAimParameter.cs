namespace Daldevel.RemoteDesktopManager.Business
{
    public class SolroTiarkAimParameter
    {
    }
}
