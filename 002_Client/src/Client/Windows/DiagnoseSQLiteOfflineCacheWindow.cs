using System;
using System.IO;
using System.Linq;
using System.Text;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// Shows the SQLite file of a data source, or its offline cache when Cache is set, with its size and date.
    /// </summary>
    public class DiagnoseSQLiteOfflineCacheWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Label lblDiagnostic;

        private BaseConnectionDataSource dataSource;
        #endregion

        #region Constructor
        public DiagnoseSQLiteOfflineCacheWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private DiagnoseSQLiteOfflineCacheWindow(Builder builder) : base(builder.GetRawOwnedObject("DiagnoseSQLiteOfflineCacheWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        #region Properties
        private bool cache;

        public bool Cache
        {
            get { return this.cache; }
            set
            {
                this.cache = value;
                this.RefreshDiagnostic();
            }
        }

        public BaseConnectionDataSource DataSource
        {
            get { return this.dataSource; }
            set
            {
                this.dataSource = value;
                this.RefreshDiagnostic();
            }
        }
        #endregion

        #region Methods
        private static string Describe(string fileName)
        {
            return File.Exists(fileName)
                ? string.Format("{0}: {1} MB, {2}", fileName, FileService.GetFileSizeInMB(new FileInfo(fileName).Length), File.GetLastWriteTime(fileName))
                : string.Format("{0}: -", fileName);
        }

        private void RefreshDiagnostic()
        {
            var text = new StringBuilder();
            text.AppendLine(this.dataSource?.Name ?? string.Empty);
            if (this.cache)
            {
                string directory = FileService.GetDataSourceDirectory(this.dataSource);
                foreach (string fileName in Directory.GetFiles(directory))
                {
                    text.AppendLine(Describe(fileName));
                }
            }
            else if (this.dataSource is SQLiteConnectionDataSource sqlite)
            {
                text.AppendLine(Describe(sqlite.DatabasePathExpanded));
            }
            this.lblDiagnostic.Text = text.ToString();
        }
        #endregion

        #region UI Events
        private void OnClose(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Close);
            this.Hide();
        }
        #endregion
    }
}
