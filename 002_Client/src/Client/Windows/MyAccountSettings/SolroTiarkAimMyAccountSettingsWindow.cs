using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;

namespace Client.Windows.MyAccountSettings
{
    /// <summary>
    /// Edits the SolroTiark AIM application of the user (its application ID), kept in the user settings of the data source.
    /// </summary>
    public class SolroTiarkAimMyAccountSettingsWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Entry txtApplicationID;
        #endregion

        #region Constructor
        public SolroTiarkAimMyAccountSettingsWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private SolroTiarkAimMyAccountSettingsWindow(Builder builder) : base(builder.GetRawOwnedObject("SolroTiarkAimMyAccountSettingsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtApplicationID.Text = DataSourceService.UserSettings.SolroTiarkAimApplicationID ?? string.Empty;
        }
        #endregion

        #region UI Events
        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            DataSourceService.UserSettings.SolroTiarkAimApplicationID = this.txtApplicationID.Text.Trim();
            DataSourceService.SaveUserSettings();

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}
