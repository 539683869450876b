using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// Says that the data source could not be reached, with the reason; offers to go offline when an offline copy is available.
    /// </summary>
    public class ConnectionErrorDialog : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Button btnGoOffline;
        [Builder.Object] private readonly Label lblDetails;
        [Builder.Object] private readonly Label lblMessage;
        #endregion

        #region Constructor
        public ConnectionErrorDialog(BaseConnectionDataSource dataSource, string message, bool offlineModeAvailable, Exception exception)
            : this(dataSource, message, offlineModeAvailable, exception, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionErrorDialog(BaseConnectionDataSource dataSource, string message, bool offlineModeAvailable, Exception exception, Builder builder)
            : base(builder.GetRawOwnedObject("ConnectionErrorDialog"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.Title = dataSource?.Name ?? this.Title;
            this.lblMessage.Text = message ?? string.Empty;
            this.lblDetails.Text = exception?.Message ?? string.Empty;
            this.lblDetails.Visible = exception != null;
            this.btnGoOffline.Visible = offlineModeAvailable;
        }
        #endregion

        #region UI Events
        private void OnClose(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnGoOffline(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Yes);
            this.Hide();
        }
        #endregion
    }
}
