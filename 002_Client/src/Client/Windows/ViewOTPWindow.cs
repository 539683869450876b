using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// Shows the current one-time password of an entry and renews it when its time is up.
    /// </summary>
    public class ViewOTPWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Label lblConnectionName;
        [Builder.Object] private readonly Entry txtCode;
        [Builder.Object] private readonly Label lblRemaining;
        private readonly Connection connection;
        private readonly uint timerId;
        #endregion

        #region Constructors
        public ViewOTPWindow(Connection connection, OpenSessionComment comment) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ViewOTPWindow(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("ViewOTPWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;
            this.lblConnectionName.Text = connection?.Name ?? string.Empty;
            this.txtCode.IsEditable = false;
            this.Refresh();
            this.timerId = GLib.Timeout.Add(1000, this.Refresh);
        }
        #endregion

        #region Methods
        public override void Destroy()
        {
            GLib.Source.Remove(this.timerId);
            base.Destroy();
        }

        private bool Refresh()
        {
            OtpResult result = OtpHelper.Generate(this.connection, false);
            this.txtCode.Text = result?.Code ?? string.Empty;
            this.lblRemaining.Text = result == null ? string.Empty : result.RemainingSeconds + " s";
            return true;
        }
        #endregion
    }
}
