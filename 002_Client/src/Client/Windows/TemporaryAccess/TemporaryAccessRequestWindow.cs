using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System;

namespace Client.Windows.TemporaryAccess
{
    /// <summary>
    /// Asks for temporary access to an entry: how many hours it is needed for, and why.
    /// </summary>
    public class TemporaryAccessRequestWindow : Client.Windows.BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Label lblAction;
        [Builder.Object] private readonly Entry txtMessage;
        [Builder.Object] private readonly SpinButton spnHours;
        #endregion

        #region Constructor
        public TemporaryAccessRequestWindow(Guid connectionID, AccessRequestAction action) : this(connectionID, action, BuilderHelper.CreateBuilder())
        {
        }

        private TemporaryAccessRequestWindow(Guid connectionID, AccessRequestAction action, Builder builder) : base(builder.GetRawOwnedObject("TemporaryAccessRequestWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.ConnectionID = connectionID;
            this.Action = action;
            this.lblAction.Text = action.ToString();
        }
        #endregion

        #region Properties
        public AccessRequestAction Action { get; }

        public Guid ConnectionID { get; }

        /// <summary>
        /// The request as the user filled it in.
        /// </summary>
        public AccessRequestEntity Request { get; private set; }
        #endregion

        #region UI Events
        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            DateTime now = DateTime.Now;
            this.Request = new AccessRequestEntity
            {
                ID = Guid.NewGuid().ToString(),
                ConnectionID = this.ConnectionID.ToString(),
                RequestedAction = this.Action,
                RequestedDate = now,
                RequestedExpirationDate = now.AddHours(this.spnHours.ValueAsInt),
                RequestedLoggedUserName = Environment.UserName,
                Status = AccessRequestStatus.Requested
            };

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}
