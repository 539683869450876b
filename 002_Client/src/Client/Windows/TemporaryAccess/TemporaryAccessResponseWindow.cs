using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Gtk;
using System;

namespace Client.Windows.TemporaryAccess
{
    /// <summary>
    /// Approves or rejects a request for temporary access, showing who asked for what and for how long.
    /// </summary>
    public class TemporaryAccessResponseWindow : Client.Windows.BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Label lblRequest;
        [Builder.Object] private readonly Label lblResponse;
        #endregion

        #region Constructor
        public TemporaryAccessResponseWindow(AccessRequestEntity request, AccessRequestStatus action) : this(request, action, BuilderHelper.CreateBuilder())
        {
        }

        private TemporaryAccessResponseWindow(AccessRequestEntity request, AccessRequestStatus action, Builder builder) : base(builder.GetRawOwnedObject("TemporaryAccessResponseWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.Request = request;
            this.Status = action;
            this.lblRequest.Text = string.Format("{0} - {1} ({2})", request?.RequestedLoggedUserName, request?.RequestedAction, request?.RequestedDurationDisplay);
            this.lblResponse.Text = action.ToString();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The request, with the answer once the user confirms it.
        /// </summary>
        public AccessRequestEntity Request { get; }

        public AccessRequestStatus Status { get; }
        #endregion

        #region UI Events
        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (this.Request != null)
            {
                this.Request.Status = this.Status;
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}
