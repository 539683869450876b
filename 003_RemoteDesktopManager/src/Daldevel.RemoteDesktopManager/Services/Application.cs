namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The running application: shuts it down.
    /// </summary>
    public static class Application
    {
        public static void Shutdown()
        {
            Kernel.ApplicationService.IsClosing = true;
            Kernel.UIService.ExitApplication();
        }
    }
}
