using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Management.License
{
    /// <summary>
    /// The general page of a data source licence: its serial, how many users it covers, and whether it is assigned to new users.
    /// </summary>
    public class LicenseGeneralSettingsView : Gtk.Grid
    {
        #region Fields
        [Builder.Object] private readonly CheckButton chkAutoAssigned = null;
        [Builder.Object] private readonly Label lblDescription = null;
        [Builder.Object] private readonly Entry txtSerial = null;

        private readonly DataSourceLicense license;
        #endregion

        #region Constructors
        public LicenseGeneralSettingsView(DataSourceLicense license, LicenseEditMethod licenseEditMethod) : this(license, licenseEditMethod, BuilderHelper.CreateBuilder())
        {
        }

        private LicenseGeneralSettingsView(DataSourceLicense license, LicenseEditMethod licenseEditMethod, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.license = license;
            this.IsNew = string.IsNullOrEmpty(license.Serial);

            this.txtSerial.Text = license.Serial ?? string.Empty;
            this.txtSerial.Sensitive = this.IsNew || licenseEditMethod == LicenseEditMethod.ModifyLicenseOnServer;
            this.chkAutoAssigned.Active = license.IsAutoAssigned;
            this.chkAutoAssigned.Visible = !license.IsModule;
            this.lblDescription.Text = license.IsInfinit ? license.LicenseDescription ?? string.Empty : $"{license.LicenseDescription} ({license.Count})";
        }
        #endregion

        #region Properties
        public bool IsAutoAssigned => this.chkAutoAssigned.Active;

        public bool IsNew { get; }

        public string Serial => this.txtSerial.Text.Trim();
        #endregion

        #region Methods
        public bool ValidateData()
        {
            if (string.IsNullOrEmpty(this.Serial))
            {
                UIManager.ShowValidationMessage(MsgResources.TheSerialIsRequired);
                return false;
            }

            return true;
        }
        #endregion
    }
}
