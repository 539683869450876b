using System.Globalization;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Online.SDK;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// Restores the entries of a backup into the current data source.
    /// </summary>
    public class RDMOBackupRestoreWizardWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Label lblBackup;
        private readonly RDMOBackupHistory backupHistory;
        #endregion

        #region Constructors
        public RDMOBackupRestoreWizardWindow(RDMOBackupHistory backupHistory) : this(backupHistory, BuilderHelper.CreateBuilder())
        {
        }

        private RDMOBackupRestoreWizardWindow(RDMOBackupHistory backupHistory, Builder builder) : base(builder.GetRawOwnedObject("RDMOBackupRestoreWizardWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.backupHistory = backupHistory;
            this.lblBackup.Text = string.Format(CultureInfo.CurrentCulture, "Restore the {0} entries of the backup of {1} ({2})?", backupHistory.EntryCount, backupHistory.CreationDate, backupHistory.DataSourceName);
            this.Response += this.OnResponse;
        }
        #endregion

        #region Event Handlers
        private void OnResponse(object sender, ResponseArgs args)
        {
            if (args.ResponseId != ResponseType.Ok)
            {
                return;
            }

            Connection[] connections = BackupService.LoadBackup(this.backupHistory);
            ConnectionService.RestoreConnections(connections);
        }
        #endregion
    }
}
