using Client.Helpers;
using Gtk;
using System;

namespace Client.Windows
{
    /// <summary>
    /// Asks the user of the free edition to register it, to put it off, or to exit the application. It registers nothing itself.
    /// </summary>
    public class RegistrationFreeOptionWindow : BaseModalDialog
    {
        #region Constructor

        public RegistrationFreeOptionWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private RegistrationFreeOptionWindow(Builder builder) : base(builder.GetRawOwnedObject("RegistrationFreeOptionWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        #endregion

        #region UI Events

        private void OnBtnExitClicked(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Close);
            this.Hide();
        }

        private void OnBtnLaterClicked(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnBtnRegisterClicked(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        #endregion
    }
}
