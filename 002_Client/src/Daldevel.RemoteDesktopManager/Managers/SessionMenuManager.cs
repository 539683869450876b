using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Kernel;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The import commands of the entries' menu: entries read from export files, then chosen by the user before they are added.
    /// </summary>
    public static class SessionMenuManager
    {
        #region Methods
        /// <summary>
        /// Lets the user pick files of the extensions given (by default the program's export files) and the folder to import into,
        /// then the entries to add from them: RDP files give a remote desktop entry each.
        /// </summary>
        public static void DoImport(string[] filter = null)
        {
            string[] files;
            string folder;
            var window = new SelectImportFileWindow { ImportFilter = filter };
            try
            {
                if (window.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return;
                }

                files = window.FilesList ?? new string[0];
                folder = window.SelectedFolder;
            }
            finally
            {
                window.Destroy();
            }

            var connections = new List<Connection>();
            foreach (string file in files.Where(File.Exists))
            {
                string content = File.ReadAllText(file);
                if (string.Equals(Path.GetExtension(file), ".rdp", StringComparison.OrdinalIgnoreCase))
                {
                    Connection rdpConnection = ImportExportService.BuildRDPConnection(content);
                    rdpConnection.Name = string.IsNullOrEmpty(rdpConnection.Name) ? Path.GetFileNameWithoutExtension(file) : rdpConnection.Name;
                    rdpConnection.Group = string.IsNullOrEmpty(folder) ? rdpConnection.Group : folder;
                    connections.Add(rdpConnection);
                    continue;
                }

                string masterKey = null;
                if (ImportExportService.IsProtected(content))
                {
                    masterKey = UIService.ShowLoginPassword(Path.GetFileName(file));
                    if (masterKey == null)
                    {
                        continue;
                    }
                }

                foreach (Connection connection in ImportExportService.ImportFromRDMString(content, masterKey))
                {
                    if (!string.IsNullOrEmpty(folder))
                    {
                        connection.Group = string.IsNullOrEmpty(connection.Group) ? folder : folder + "\\" + connection.Group;
                    }

                    connections.Add(connection);
                }
            }

            if (connections.Count > 0)
            {
                SelectImportSessionList(connections.ToArray());
            }
        }

        /// <summary>
        /// Shows the entries to import, and adds to the current data source those that the user keeps (with new IDs when he asks for them).
        /// </summary>
        public static void SelectImportSessionList(Connection[] connections, CsvPasswordImporter importer = null)
        {
            if (connections == null || connections.Length == 0 || ConnectionManager.DataSource == null)
            {
                return;
            }

            Connection[] selected;
            bool changeID;
            var window = new ImportItemsWindow();
            try
            {
                window.LoadItems(connections.Select(c => new ImportItem { Name = c.Name, Group = c.Group, Host = c.Host, Tag = c }).ToArray());
                if (window.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return;
                }

                selected = window.SelectedImportItems.Select(item => item.Tag).OfType<Connection>().ToArray();
                changeID = window.ChangeID;
            }
            finally
            {
                window.Destroy();
            }

            foreach (Connection connection in selected)
            {
                if (changeID)
                {
                    connection.ID = Guid.NewGuid();
                }

                ConnectionManager.AddConnection(ConnectionManager.DataSource, connection, false);
            }

            UIService.RefreshView();
        }
        #endregion
    }
}
