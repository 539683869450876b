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
    /// Shows the offline cache files of the program (MCDF), with their sizes and dates.
    /// </summary>
    public class DiagnoseMCDFOfflineCacheWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Label lblDiagnostic;

        private BaseConnectionDataSource dataSource;
        #endregion

        #region Constructor
        public DiagnoseMCDFOfflineCacheWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private DiagnoseMCDFOfflineCacheWindow(Builder builder) : base(builder.GetRawOwnedObject("DiagnoseMCDFOfflineCacheWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        #region Properties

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
            foreach (string fileName in FileService.GetOfflineDataFileNames())
            {
                text.AppendLine(Describe(fileName));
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
