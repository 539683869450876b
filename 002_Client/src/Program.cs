using System;
using Client.IPC;
using Client.Managers;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    /// <summary>
    /// The program's start: GTK, the options, the default data source and its entries, the main window and the
    /// tray icon, then the GTK main loop; the command line (an rdm:// link or the switches of ConsoleManager) is carried
    /// out in the main window, or handed over to the instance already running unless the options allow several.
    /// </summary>
    public static class Program
    {
        #region Methods
        [STAThread]
        public static void Main(string[] args)
        {
            Gtk.Application.Init();
            OptionManager.LoadOptions();
            if (!OptionManager.Options.AllowMultiInstance && RDMProxyChannel.Send(args))
            {
                return;
            }

            Start();
            var proxy = new RDMProxy();
            RDMProxyChannel.Listen(proxy);
            GLib.Idle.Add(() =>
            {
                proxy.Open(args);
                return false;
            });
            GLib.Timeout.Add(60000, () =>
            {
                Daldevel.RemoteDesktopManager.Kernel.TaskService.HeartBeat();
                return true;
            });
            Gtk.Application.Run();
            RDMProxyChannel.Stop();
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
            Daldevel.RemoteDesktopManager.Kernel.DataSourceService.DataSourceChanged -= OnDataSourceChanged;
            Daldevel.RemoteDesktopManager.Kernel.DataSourceService.DataSourceChanged += OnDataSourceChanged;
            window.ShowAll();
            UIManager.AllPhasesInitialized = true;
            TrayiconManager.RefreshIndicator();
            return window;
        }

        /// <summary>
        /// Another data source became the current one: it is remembered for the next start and the main window shows its entries.
        /// </summary>
        private static void OnDataSourceChanged(object sender, EventArgs e)
        {
            if (UIManager.FrmMain == null)
            {
                return;
            }

            OptionManager.SaveOptionExtension();
            UIManager.FrmMain.RefreshDataSources();
        }
        #endregion
    }
}
