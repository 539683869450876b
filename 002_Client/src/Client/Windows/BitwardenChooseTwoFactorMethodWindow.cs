using Client.Helpers;
using Gtk;
using PasswordManagerAccess.Bitwarden.Ui;
using System;

namespace Client.Windows
{
    /// <summary>
    /// Lets the user choose which of the two-factor methods of his Bitwarden account to use.
    /// </summary>
    public class BitwardenChooseTwoFactorMethodWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly ComboBoxText cbMethod;
        private readonly MfaMethod[] methods;
        #endregion

        #region Constructor
        public BitwardenChooseTwoFactorMethodWindow(MfaMethod[] availableMethods) : this(availableMethods, BuilderHelper.CreateBuilder())
        {
        }

        private BitwardenChooseTwoFactorMethodWindow(MfaMethod[] availableMethods, Builder builder) : base(builder.GetRawOwnedObject("BitwardenChooseTwoFactorMethodWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.methods = availableMethods ?? new MfaMethod[0];
            foreach (MfaMethod method in this.methods)
            {
                this.cbMethod.AppendText(method.ToString());
            }

            this.cbMethod.Active = this.methods.Length > 0 ? 0 : -1;
        }
        #endregion

        #region Properties
        public MfaMethod CurrentMethod => this.cbMethod.Active >= 0 && this.cbMethod.Active < this.methods.Length ? this.methods[this.cbMethod.Active] : default(MfaMethod);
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
