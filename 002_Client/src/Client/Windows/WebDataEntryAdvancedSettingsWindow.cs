using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using System;

namespace Client.Windows
{
    /// <summary>
    /// The advanced settings of a web entry: the browser it opens in and the names of the HTML elements that the form filler fills.
    /// </summary>
    public class WebDataEntryAdvancedSettingsWindow : BaseModalDialog
    {
        #region Constants

        private const int COMBOBOX_COLUMN_VALUE = 1;

        #endregion

        #region Variables

        [Builder.Object] private readonly ComboBox cbWebBrowser;
        [Builder.Object] private readonly Entry txtFormID;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtDomain;
        [Builder.Object] private readonly Entry txtPassword;
        [Builder.Object] private readonly Entry txtOneTimePassword;
        [Builder.Object] private readonly Entry txtSubmit;
        [Builder.Object] private readonly Box boxSettings;
        [Builder.Object] private readonly Button btnOk;

        #endregion

        #region Constructor

        public WebDataEntryAdvancedSettingsWindow(WebCustomAutoFillHtmlItem[] customControlItems, Connection connection, bool isViewMode)
            : this(customControlItems, connection, isViewMode, BuilderHelper.CreateBuilder())
        {
        }

        private WebDataEntryAdvancedSettingsWindow(WebCustomAutoFillHtmlItem[] customControlItems, Connection connection, bool isViewMode, Builder builder)
            : base(builder.GetRawOwnedObject("WebDataEntryAdvancedSettingsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.CustomControlItems = customControlItems;

            if (isViewMode)
            {
                this.boxSettings.SetReadOnly();
                this.btnOk.Sensitive = false;
            }
        }

        #endregion

        #region Properties

        public WebCustomAutoFillHtmlItem[] CustomControlItems { get; private set; }

        public string Domain
        {
            get => this.txtDomain.Text;
            set => this.txtDomain.Text = value ?? string.Empty;
        }

        public string FormID
        {
            get => this.txtFormID.Text;
            set => this.txtFormID.Text = value ?? string.Empty;
        }

        public string OneTimePassword
        {
            get => this.txtOneTimePassword.Text;
            set => this.txtOneTimePassword.Text = value ?? string.Empty;
        }

        public string Password
        {
            get => this.txtPassword.Text;
            set => this.txtPassword.Text = value ?? string.Empty;
        }

        public string Submit
        {
            get => this.txtSubmit.Text;
            set => this.txtSubmit.Text = value ?? string.Empty;
        }

        public string Username
        {
            get => this.txtUsername.Text;
            set => this.txtUsername.Text = value ?? string.Empty;
        }

        public WebBrowserApplication WebBrowser
        {
            get => this.cbWebBrowser.GetActiveIter(out TreeIter iter) ? (WebBrowserApplication)this.cbWebBrowser.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : default(WebBrowserApplication);
            set => this.cbWebBrowser.PopulateLocalized<WebBrowserApplication>(browser => browser == value);
        }

        #endregion

        #region UI Events

        private void OnOk(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Ok);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
        }

        #endregion
    }
}
