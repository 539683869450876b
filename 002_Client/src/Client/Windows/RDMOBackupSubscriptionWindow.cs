using Client.Helpers;
using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// Sets the name of the backup destination that backups are made to.
    /// </summary>
    public class RDMOBackupSubscriptionWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Entry txtDestinationName;
        #endregion

        #region Constructors
        public RDMOBackupSubscriptionWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private RDMOBackupSubscriptionWindow(Builder builder) : base(builder.GetRawOwnedObject("RDMOBackupSubscriptionWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtDestinationName.Text = BackupService.DestinationName ?? string.Empty;
            this.Response += this.OnResponse;
        }
        #endregion

        #region Event Handlers
        private void OnResponse(object sender, ResponseArgs args)
        {
            if (args.ResponseId == ResponseType.Ok)
            {
                BackupService.DestinationName = this.txtDestinationName.Text.Trim();
            }
        }
        #endregion
    }
}
