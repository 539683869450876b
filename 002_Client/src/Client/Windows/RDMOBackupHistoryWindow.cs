using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Online.SDK;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// The backups made for a backup destination, to pick the one to restore.
    /// </summary>
    public class RDMOBackupHistoryWindow : BaseModalDialog
    {
        #region Constants
        private const int COLUMN_INDEX = 3;
        #endregion

        #region Variables
        [Builder.Object] private readonly ListStore storeHistory;
        [Builder.Object] private readonly TreeView tvHistory;
        [Builder.Object] private readonly Button butOk;
        private readonly List<RDMOBackupHistory> history = new List<RDMOBackupHistory>();
        #endregion

        #region Constructors
        public RDMOBackupHistoryWindow(BackupHistoryMode mode) : this(mode, BuilderHelper.CreateBuilder())
        {
        }

        private RDMOBackupHistoryWindow(BackupHistoryMode mode, Builder builder) : base(builder.GetRawOwnedObject("RDMOBackupHistoryWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.Mode = mode;
            this.butOk.Label = mode == BackupHistoryMode.Restore ? "Restore" : "OK";
        }
        #endregion

        #region Enums
        public enum BackupHistoryMode
        {
            Manage,
            Restore
        }
        #endregion

        #region Properties
        public BackupHistoryMode Mode { get; }

        public RDMOBackupHistory[] SelectedBackupHistory
        {
            get
            {
                if (!this.tvHistory.Selection.GetSelected(out TreeIter iter))
                {
                    return new RDMOBackupHistory[] { null };
                }

                int index = int.Parse((string)this.storeHistory.GetValue(iter, COLUMN_INDEX), CultureInfo.InvariantCulture);
                return new[] { this.history[index] };
            }
        }
        #endregion

        #region Event Handlers
        private void OnTvHistoryRowActivated(object sender, RowActivatedArgs args)
        {
            this.Respond(ResponseType.Ok);
        }
        #endregion

        #region Methods
        public void LoadBackupHistory(string destinationName)
        {
            this.history.Clear();
            this.storeHistory.Clear();
            this.history.AddRange(BackupService.GetBackupHistory(destinationName));

            for (int i = 0; i < this.history.Count; i++)
            {
                RDMOBackupHistory item = this.history[i];
                this.storeHistory.AppendValues(item.CreationDate.ToString(CultureInfo.CurrentCulture), item.DataSourceName ?? string.Empty, item.EntryCount.ToString(CultureInfo.CurrentCulture), i.ToString(CultureInfo.InvariantCulture));
            }
        }
        #endregion
    }
}
