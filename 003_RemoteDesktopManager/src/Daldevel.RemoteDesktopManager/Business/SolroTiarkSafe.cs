namespace Daldevel.RemoteDesktopManager.Business
{
    public class SolroTiarkSafe
    {
        public string SafeName { get; set; }
    }
}
