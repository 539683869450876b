/*
 * Modal dialog asking for a private key passphrase. On Open, it checks the passphrase by loading
 * the key through KeyConverter. Only a Success result closes the dialog with Ok; any other result
 * shows an error label and keeps the dialog open.
 */
using System;
using Client.Helpers;
using Daldevel.Protocols;
using Gtk;

namespace Client.Windows.Login
{
    public class PrivateKeyPassphraseWindow : BaseModalDialog
    {
        [Builder.Object]
        private readonly Label lblThePassphraseIsInvalid;

        [Builder.Object]
        private readonly Entry txtPassphrase;

        private readonly string privateKey;

        /// <summary>
        /// The private constructor runs first and builds the UI, then the key is stored.
        /// </summary>
        public PrivateKeyPassphraseWindow(string privateKey = "") : this(BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/Login/PrivateKeyPassphraseWindow.cs"))
        {
            this.privateKey = privateKey;
        }

        private PrivateKeyPassphraseWindow(Builder builder) :
            base(builder.GetRawOwnedObject("PrivateKeyPassphraseWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        public string Passphrase
        {
            get { return this.txtPassphrase.Text; }
        }

        private void OnCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
        }

        private void OnOpen(object sender, EventArgs args)
        {
            // With no key, Open does nothing: no response is sent and the dialog stays open.
            if (string.IsNullOrEmpty(this.privateKey))
                return;

            SecretString secret = Daldevel.Protocols.SecretStringUtils.FromString(this.Passphrase);
            KeyConverter converter = new KeyConverter();
            // The passphrase counts as valid only if KeyConverter.Set returns Success for this
            // key.
            CompletionCode result = converter.Set(this.privateKey, secret);

            if (result != CompletionCode.Success)
            {
                // Once shown, the label stays visible; a later correct passphrase closes the
                // dialog without hiding it.
                this.lblThePassphraseIsInvalid.Visible = true;
                return;
            }

            Respond(ResponseType.Ok);
            Hide();
        }
    }
}
