using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The running application: its name and version, its event loop and its exit.
    /// </summary>
    public static class ApplicationService
    {
        #region Properties
        public static string ApplicationName => "Remote Desktop Manager";

        public static IApplicationDescriptor Descriptor { get; set; } = new ApplicationDescriptor();

        public static bool IsClosing { get; set; }

        public static bool IsDVLSConsole => false;

        public static bool IsLauncher => false;

        public static bool IsRemoteDesktopManager => true;

        public static string Version => SystemService.AssemblyVersion;
        #endregion

        #region Methods
        public static void DoEvents()
        {
            while (Gtk.Application.EventsPending())
            {
                Gtk.Application.RunIteration();
            }
        }

        public static void Exit()
        {
            Gtk.Application.Quit();
        }

        public static bool ForceExit(bool doExit = true, bool unattended = false, bool saveOpenedConnections = true, bool saveOptions = true)
        {
            if (saveOptions)
            {
                OptionService.SaveOptions();
            }

            if (doExit)
            {
                Exit();
            }

            return true;
        }
        #endregion
    }
}
