using Client.Helpers;
using Gtk;
using System;

namespace Client.Windows
{
    /// <summary>
    /// Asks the master password of the Zoho Vault account.
    /// </summary>
    public class ZohoLoginWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Entry txtPassword;
        #endregion

        #region Constructor
        public ZohoLoginWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private ZohoLoginWindow(Builder builder) : base(builder.GetRawOwnedObject("ZohoLoginWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        #region Properties
        public string Password => this.txtPassword.Text;
        #endregion

        #region UI Events
        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}
