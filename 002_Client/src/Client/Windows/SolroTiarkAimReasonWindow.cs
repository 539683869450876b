using Client.Helpers;
using Gtk;
using System;

namespace Client.Windows
{
    /// <summary>
    /// Asks the reason that SolroTiark AIM requires before it hands out a password.
    /// </summary>
    public class SolroTiarkAimReasonWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Entry txtReason;
        #endregion

        #region Constructor
        public SolroTiarkAimReasonWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private SolroTiarkAimReasonWindow(Builder builder) : base(builder.GetRawOwnedObject("SolroTiarkAimReasonWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        #region Properties
        public string Reason => this.txtReason.Text.Trim();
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
