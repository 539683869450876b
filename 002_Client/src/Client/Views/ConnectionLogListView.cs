using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views
{
    /// <summary>
    /// The log of an entry: when it was opened and closed, by whom, from where.
    /// </summary>
    public class ConnectionLogListView : ScrolledWindow
    {
        #region Constructors
        public ConnectionLogListView(Connection connection)
        {
            var store = new ListStore(typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string));
            var treeView = new TreeView(store) { HeadersVisible = true };

            string[] titles = { UIResources.gbLogDate, UIResources.gbEndDate, UIResources.gbDuration, UIResources.gbUserName, UIResources.gbMachine, UIResources.lblMessage };

            for (int i = 0; i < titles.Length; i++)
            {
                treeView.AppendColumn(new TreeViewColumn(titles[i], new CellRendererText(), "text", i) { Resizable = true });
            }

            foreach (ConnectionLogEntity log in LoadLogs(connection))
            {
                store.AppendValues(
                    log.StartDateTime?.ToString() ?? string.Empty,
                    log.EndDateTime?.ToString() ?? string.Empty,
                    log.Duration?.ToString(@"hh\:mm\:ss") ?? string.Empty,
                    log.LoggedUserName ?? log.Username ?? string.Empty,
                    log.MachineName ?? string.Empty,
                    log.Message ?? string.Empty);
            }

            this.ShadowType = ShadowType.In;
            this.Add(treeView);
            this.ShowAll();
        }
        #endregion

        #region Methods
        private static ConnectionLogEntity[] LoadLogs(Connection connection)
        {
            LogSubDataSource log = ConnectionManager.DataSource?.Log;

            if (connection == null || log == null || !log.IsSupported)
            {
                return new ConnectionLogEntity[0];
            }

            try
            {
                return log.GetLog(new LogFilter { ConnectionID = connection.ID }) ?? new ConnectionLogEntity[0];
            }
            catch (Exception exception)
            {
                LogManager.LogSilentError(exception);
                return new ConnectionLogEntity[0];
            }
        }
        #endregion
    }
}
