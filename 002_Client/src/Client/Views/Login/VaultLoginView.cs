using Client.Helpers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Views.Login
{
    /// <summary>
    /// Asks for the password of a vault, showing its name and image.
    /// </summary>
    public class VaultLoginView : Client.Windows.BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Image imgVault;
        [Builder.Object] private readonly Label lblVaultName;
        [Builder.Object] private readonly Entry txtPassword;
        #endregion

        #region Constructors
        public VaultLoginView(string vaultName, Daldevel.Drawing.Image vaultImage) : this(BuilderHelper.CreateBuilder(), vaultName, vaultImage)
        {
        }

        private VaultLoginView(Builder builder, string vaultName, Daldevel.Drawing.Image vaultImage) : base(builder.GetRawOwnedObject("VaultLoginView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.lblVaultName.Text = vaultName ?? string.Empty;
            this.imgVault.Pixbuf = vaultImage.ToPixbuf();
        }
        #endregion

        #region Properties
        public string Password => this.txtPassword.Text;
        #endregion
    }
}
