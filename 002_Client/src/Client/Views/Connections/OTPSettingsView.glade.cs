using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;

namespace Client.Views.Connections
{
    public partial class OTPSettingsView
    {
        /// <summary>
        /// Shows the rows that the chosen source of the one-time password uses: the key of the entry itself, a search in the private vault, or a credential entry.
        /// </summary>
        private void SetControlStates()
        {
            var mode = this.CurrentOTPCredentialSourceMode;

            this.sgSource.Widgets.ForEach(widget => widget.Visible = this.AllowSelectCredential);
            this.sgDefault.Widgets.ForEach(widget => widget.Visible = mode == OTPCredentialSourceMode.None);
            this.sgOTPPrivateVaultSearch.Widgets.ForEach(widget => widget.Visible = mode == OTPCredentialSourceMode.LocalEntryText);
            this.sgCredentialRepository.Widgets.ForEach(widget => widget.Visible = mode == OTPCredentialSourceMode.LocalVault || mode == OTPCredentialSourceMode.PrivateVault);
        }
    }
}
