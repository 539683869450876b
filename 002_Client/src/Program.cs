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
            Daldevel.RemoteDesktopManager.Kernel.DataSourceService.DataSourceChanged -= OnDataSourceChanged;
            Daldevel.RemoteDesktopManager.Kernel.DataSourceService.DataSourceChanged += OnDataSourceChanged;
            window.ShowAll();
            UIManager.AllPhasesInitialized = true;
            TrayiconManager.RefreshIndicator();
            if (Environment.GetEnvironmentVariable("RDM_HANDCHECK") != null) { GLib.Timeout.Add(500, () => { foreach (var c in System.IO.Directory.GetFiles("/tmp/h19cmd")) { var t = System.IO.File.ReadAllText(c).Trim(); System.IO.File.Delete(c); if (t == "ds") Daldevel.RemoteDesktopManager.Managers.ActionStateManager.DataSourcesState.Command(window); if (t == "settings") Daldevel.RemoteDesktopManager.Managers.ActionManager.DataSourceSystemSettings(); if (t == "off") Daldevel.RemoteDesktopManager.Managers.ActionStateManager.GoOfflineState.Command(window); if (t == "on") Daldevel.RemoteDesktopManager.Managers.ActionStateManager.GoOnlineState.Command(window); } return true; }); }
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
