using System;
using Client.Managers;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    /// <summary>
    /// The program's start: GTK, the options, the default data source and its entries, the main window and the
    /// tray icon, then the GTK main loop.
    /// </summary>
    public static class Program
    {
        #region Methods
        [STAThread]
        public static void Main(string[] args)
        {
            Gtk.Application.Init();
            Start();
            GLib.Timeout.Add(60000, () =>
            {
                Daldevel.RemoteDesktopManager.Kernel.TaskService.HeartBeat();
                return true;
            });
            Gtk.Application.Run();
        }

        /// <summary>
        /// Everything the start does once GTK is initialised, up to the main loop: the main window, shown.
        /// </summary>
        public static MainWindow Start()
        {
            OptionManager.LoadOptions();
            ConnectionManager.DataSource = DataSourceManager.GetDefaultDataSource();
            Daldevel.RemoteDesktopManager.Kernel.UIService.Register(new Daldevel.RemoteDesktopManager.Services.UIService());

            var window = new MainWindow();
            UIManager.FrmMain = window;
            UIManager.RegisterModalWindow(window);
            window.RefreshDataSources();
            window.ShowAll();
            UIManager.AllPhasesInitialized = true;
            TrayiconManager.RefreshIndicator();
            return window;
        }
        #endregion
    }
}
