using System;
using Client.Helpers;
using Daldevel.Cryptography;
using Daldevel.Hub.Lucid.Clients;
using Gtk;

namespace Client.Views.Login
{
    /// <summary>
    /// Asks for the Daldevel Hub offline password and opens with it the private key that the account's encryption context holds.
    /// </summary>
    public class HubOfflinePasswordView : Client.Windows.BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Entry txtPassword;
        [Builder.Object] private readonly Label lblError;

        private readonly EncryptionContext encryptionContext;
        #endregion

        #region Constructors
        public HubOfflinePasswordView(EncryptionContext encryptionContext) : this(BuilderHelper.CreateBuilder(), encryptionContext)
        {
        }

        private HubOfflinePasswordView(Builder builder, EncryptionContext encryptionContext) : base(builder.GetRawOwnedObject("HubOfflinePasswordView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.encryptionContext = encryptionContext;
        }
        #endregion

        #region Properties
        public byte[] PrivateKeyBytes { get; private set; }
        #endregion

        #region Event Handlers
        private void OnBtnOkClicked(object sender, EventArgs e)
        {
            byte[] privateKeyBytes = this.DecryptPrivateKey(this.txtPassword.Text);

            if (privateKeyBytes == null)
            {
                this.lblError.Visible = true;
                this.txtPassword.GrabFocus();
                return;
            }

            this.PrivateKeyBytes = privateKeyBytes;
            this.Respond(ResponseType.Ok);
        }
        #endregion

        #region Methods
        private byte[] DecryptPrivateKey(string password)
        {
            if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(this.encryptionContext?.DeviceEncryptedPrivateKey))
            {
                return null;
            }

            try
            {
                return Managed.Decrypt(this.encryptionContext.DeviceEncryptedPrivateKey.DecodeFromBase64Url(), password.StringToUtf8ByteArray());
            }
            catch (DaldevelCryptoException)
            {
                return null;
            }
            catch (FormatException)
            {
                return null;
            }
        }
        #endregion
    }
}
