using System;
using System.IO;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;

namespace RemoteDesktopManager.Tests.Client
{
    /// <summary>
    /// A temporary home (the configuration and data folders) for a test that starts the program as Program.Main does, with
    /// entries saved beforehand in the local data source; disposing it clears what the start left in static state.
    /// </summary>
    internal sealed class ProgramHome : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), "rdm-program-" + Guid.NewGuid());

        public ProgramHome()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(this.home, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(this.home, "data"));
        }

        private string Database => Path.Combine(this.home, "data", "RemoteDesktopManager", "Connections.db");

        public MainWindow Start(params Connection[] entries)
        {
            var dataSource = new SQLiteConnectionDataSource { Database = this.Database };
            foreach (var entry in entries)
            {
                dataSource.SaveConnection(entry);
            }

            return global::Client.Program.Start();
        }

        /// <summary>
        /// The entries as the data source's file now holds them.
        /// </summary>
        public Connection[] Stored()
        {
            return new SQLiteConnectionDataSource { Database = this.Database }.GetConnections();
        }

        public void Dispose()
        {
            UIService.Register(null);
            Daldevel.RemoteDesktopManager.Managers.UIManager.UnregisterModalWindow();
            Daldevel.RemoteDesktopManager.Managers.UIManager.FrmMain = null;
            DataSourceService.DataSource = null;
            ApplicationService.IsClosing = false;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            // The offline cache may still be written in the background (a data source that goes offline): the folder is deleted once it is done.
            for (var attempt = 0; Directory.Exists(this.home); attempt++)
            {
                try
                {
                    Directory.Delete(this.home, true);
                }
                catch (IOException) when (attempt < 50)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }
    }
}
