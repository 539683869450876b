using System.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The splash screen shown while the program starts: any top-level window of the splash-screen kind.
    /// </summary>
    public static class SplashScreenManager
    {
        #region Properties
        public static bool IsSplashScreenVisible => GetSplashScreens().Any(w => w.Visible);
        #endregion

        #region Methods
        public static void HideSplashScreen()
        {
            foreach (Gtk.Window splashScreen in GetSplashScreens())
            {
                splashScreen.Hide();
                splashScreen.Destroy();
            }
        }

        private static Gtk.Window[] GetSplashScreens()
        {
            return Gtk.Window.ListToplevels().Where(w => w.TypeHint == Gdk.WindowTypeHint.Splashscreen).ToArray();
        }
        #endregion
    }
}
