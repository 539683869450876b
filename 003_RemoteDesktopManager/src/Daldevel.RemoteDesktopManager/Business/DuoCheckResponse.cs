namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Duo's answer to a check of the integration settings.
    /// </summary>
    public class DuoCheckResponse
    {
        public DuoStatus Status { get; set; }
    }
}
