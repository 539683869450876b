/*
 * Collects the Duo integration key, secret key, API hostname, an optional Duo username and a
 * force-public-IP-validation flag, prefilled from the constructor arguments. The constructors load
 * the window from a GTK builder and wrap the three key entries in PasswordEntry controls. Both the
 * validate and check buttons run ValidateData, which checks the required fields and then asks
 * DuoManager to test the values. Check only reports the outcome, while validate copies the entries
 * into the public properties, responds Accept and hides. Callers read those properties after Run
 * returns Accept.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;

namespace Client.Windows.TwoFactorAuthentication
{
    public class DuoSettingsWindow : TwoFactorWindow
    {
        [Builder.Object]
        private readonly Label lblDuoUsername;

        [Builder.Object]
        private readonly Entry txtDuoUsername;

        [Builder.Object]
        private readonly CheckButton chkForcePublicIPValidation;

        [Builder.Object]
        private readonly Button butCancel;

        [Builder.Object]
        private readonly Button butValidate;

        [Builder.Object]
        private readonly Button butCheck;

        private readonly PasswordEntry txtIntegrationKey;
        private readonly PasswordEntry txtSecretKey;
        private readonly PasswordEntry txtApiHostname;

        public DuoSettingsWindow(String integrationKey, String secretKey, String apiHostname, String duoUsername, Boolean forcePublicIPValidation)
            : this(integrationKey, secretKey, apiHostname, duoUsername, forcePublicIPValidation, BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/TwoFactorAuthentication/DuoSettingsWindow.cs"))
        {
        }

        /// <summary>
        /// Hiding the username widgets also drops the username requirement, because ValidateData
        /// only demands a username while txtDuoUsername is visible.
        /// </summary>
        public DuoSettingsWindow(String integrationKey, String secretKey, String apiHostname, Boolean forcePublicIPValidation)
            : this(integrationKey, secretKey, apiHostname, String.Empty, forcePublicIPValidation, BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/TwoFactorAuthentication/DuoSettingsWindow.cs"))
        {
            this.lblDuoUsername.Visible = false;
            this.txtDuoUsername.Visible = false;
        }

        private DuoSettingsWindow(String integrationKey, String secretKey, String apiHostname, String duoUsername, Boolean forcePublicIPValidation, Builder builder)
            : base(false, builder.GetRawOwnedObject("DuoFactorWindow"))
        {
            // Autoconnect fills the [Builder.Object] fields, so it must run before any of those
            // fields is touched below.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            // The PasswordEntry wrappers are built from builder objects looked up by name, so
            // their contents are read and written through Password rather than Text.
            this.txtIntegrationKey = new PasswordEntry(builder.GetRawOwnedObject("txtIntegrationKey"));
            this.txtSecretKey = new PasswordEntry(builder.GetRawOwnedObject("txtSecretKey"));
            this.txtApiHostname = new PasswordEntry(builder.GetRawOwnedObject("txtApiHostname"));

            this.txtIntegrationKey.Password = integrationKey;
            this.txtSecretKey.Password = secretKey;
            this.txtApiHostname.Password = apiHostname;
            this.txtDuoUsername.Text = duoUsername ?? String.Empty;
            this.chkForcePublicIPValidation.Active = forcePublicIPValidation;
        }

        /// <summary>
        /// These stay null until OnValidate succeeds, because the constructor arguments go only
        /// into the widgets; a cancelled dialog leaves them unset.
        /// </summary>
        public String DuoIntegrationKey { get; set; }
        public String DuoSecretKey { get; set; }
        public String DuoApiHostname { get; set; }
        public String DuoUsername { get; set; }
        public Boolean ForcePublicIPValidation { get; set; }

        /// <summary>
        /// Only toggles the checkbox's visibility; a hidden checkbox keeps its Active state, and
        /// OnValidate still copies that state into ForcePublicIPValidation.
        /// </summary>
        public Boolean ShowPublicIPValidation
        {
            get { return this.chkForcePublicIPValidation.Visible; }
            set { this.chkForcePublicIPValidation.Visible = value; }
        }

        private void OnValidate(Object sender, EventArgs args)
        {
            // On failure ValidateData has already shown a message, so the dialog stays open with
            // nothing copied.
            if (!ValidateData())
            {
                return;
            }

            this.DuoIntegrationKey = this.txtIntegrationKey.Password;
            this.DuoSecretKey = this.txtSecretKey.Password;
            this.DuoApiHostname = this.txtApiHostname.Password;
            this.DuoUsername = this.txtDuoUsername.Text;
            this.ForcePublicIPValidation = this.chkForcePublicIPValidation.Active;

            this.Respond(ResponseType.Accept);
            this.Hide();
        }

        private void OnCheck(Object sender, EventArgs args)
        {
            if (this.ValidateData())
            {
                UIService.ShowMessage(MsgResources.Success);
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, so only one message appears per
        /// attempt. For example, an empty secret key together with an empty hostname reports only
        /// the secret key.
        /// </summary>
        private Boolean ValidateData()
        {
            if (String.IsNullOrEmpty(this.txtIntegrationKey.Password))
            {
                UIService.ShowValidationMessage(MsgResources.IntegrationKeyIsRequired);
                return false;
            }

            if (String.IsNullOrEmpty(this.txtSecretKey.Password))
            {
                UIService.ShowValidationMessage(MsgResources.SecretKeyIsRequired);
                return false;
            }

            if (String.IsNullOrEmpty(this.txtApiHostname.Password))
            {
                UIService.ShowValidationMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            if (this.txtDuoUsername.Visible && String.IsNullOrEmpty(this.txtDuoUsername.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            // The entered values are handed to DuoManager only after every emptiness check has
            // passed, and Check then tests them.
            DuoManager.SetSettings(this.txtIntegrationKey.Password, this.txtSecretKey.Password, this.txtApiHostname.Password);

            var checkResponse = DuoManager.Check();

            if (checkResponse.Status == DuoStatus.AllOk)
            {
                return true;
            }

            UIService.ShowValidationMessage(MsgResources.DuoSettingsInvalid);
            // The log line appends the returned status, so a failure records which DuoStatus came
            // back while the user sees only the generic message.
            LogManager.LogSilentError($"{MsgResources.DuoSettingsInvalid} : {checkResponse.Status}", true);
            return false;
        }
    }
}
