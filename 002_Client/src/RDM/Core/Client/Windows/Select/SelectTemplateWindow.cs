/*
 * Lets the user choose a connection template from an embedded TemplatesView, or ask for a blank
 * one. The constructor places the view in boxTemplate, copies the filter and visibility options
 * into it, and calls RefreshTemplates once. Most public properties forward straight to the view.
 * The dialog answers Ok only when a template is current and Yes for the blank-template button. The
 * "use template credentials" checkbox appears only when opened with parameters, and its state is
 * saved to OptionManager whenever the dialog responds.
 */
using Client.Views;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Windows.Select
{
    public class SelectTemplateWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Box boxTemplate;
        [Builder.Object] private readonly Button butOk;
        [Builder.Object] private readonly Button butBlankTemplate;
        [Builder.Object] private readonly CheckButton chkUseTemplateCredentials;
        [Builder.Object] private readonly SearchEntry txtSearch;


        /// <summary>
        /// Created with the dialog and added to boxTemplate in the constructor; every template
        /// query goes through it.
        /// </summary>
        private readonly TemplatesView templatesView = new TemplatesView();
        private bool HideCredentialTemplateSelection { get; set; }
        /// <summary>
        /// Written only by SetSelectedTemplates; the constructor passes it to the view.
        /// </summary>
        private Guid[] selectedTemplatesID;

        public SelectTemplateWindow(bool hideCredentialTemplateSelection = false, bool isOpenWithParameters = false) : this(hideCredentialTemplateSelection, isOpenWithParameters, BuilderHelper.CreateBuilder())
        {

        }

        private SelectTemplateWindow(bool hideCredentialTemplateSelection, bool isOpenWithParameters, Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            boxTemplate.Add(this.templatesView);

            this.HideCredentialTemplateSelection = hideCredentialTemplateSelection;

            // The checkbox starts from the saved option, but the flag is true only when the dialog
            // was opened with parameters and the box is checked.
            this.chkUseTemplateCredentials.Visible = isOpenWithParameters;
            this.chkUseTemplateCredentials.Active = OptionManager.OptionExtension.FrmSelectTemplateUseCredentialsFromTemplate;
            UseCredentialsFromTemplate = isOpenWithParameters && this.chkUseTemplateCredentials.Active;


            // These options must be set before RefreshTemplates below so that the first load uses
            // them.
            this.templatesView.HideCredentialTemplates = this.HideCredentialTemplateSelection;
            this.templatesView.Filter = this.txtSearch.Text;
            this.templatesView.OnlyShowGroupTemplates = this.OnlyShowGroupTemplates;
            this.templatesView.OnlyShowRDPTemplates = this.OnlyShowRDPTemplates;
            this.templatesView.RefreshTemplates();
            this.templatesView.SelectedTemplatesID = this.selectedTemplatesID;
        }

        public Connection CurrentTemplate
        {
            get => this.templatesView.CurrentTemplate;
        }

        public bool UseCredentialsFromTemplate { get; set; }

        public bool MultiSelect
        {
            get => this.templatesView.MultiSelect;
            set => this.templatesView.MultiSelect = value;
        }

        public bool OnlyShowGroupTemplates { get; set; }

        public bool OnlyShowRDPTemplates { get; set; }

        /// <summary>
        /// Dereferences CurrentTemplate directly, so read it only after a template has been
        /// selected.
        /// </summary>
        public string TemplateID => this.templatesView.CurrentTemplate.ID.ToString();

        public Connection[] Templates
        {
            get => this.templatesView.Templates;
            set => this.templatesView.Templates = value;
        }

        public bool UseInHostEntryOnly
        {
            get => this.templatesView.UseInHostEntryOnly;
            set => this.templatesView.UseInHostEntryOnly = value;
        }

        public bool UseInSessionToolOnly
        {
            get => this.templatesView.UseInSessionToolOnly;
            set => this.templatesView.UseInSessionToolOnly = value;
        }

        public bool AllowBlankTemplate
        {
            get => this.butBlankTemplate.Visible;
            set => this.butBlankTemplate.Visible = value;
        }

        /// <summary>
        /// Reads the view's current multi-selection, not the array given to SetSelectedTemplates.
        /// </summary>
        public Guid[] GetSelectedTemplates()
        {
            return this.templatesView.SelectedTemplatesID;
        }

        public void HideLocalTemplates()
        {
            this.templatesView.HideLocalTemplates();
        }

        public void HideSharedTemplates()
        {
            this.templatesView.HideSharedTemplates();
        }

        public void SetSelectedTemplates(Guid[] templates)
        {
            this.selectedTemplatesID = templates;
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Clicking OK without a current template does nothing and leaves the dialog open.
            if (CurrentTemplate == null)
            {
                return;
            }

            this.Respond(ResponseType.Ok);
        }


        private void OnBlankTemplate(object sender, EventArgs args)
        {
            // Yes, rather than Ok, tells the caller that a blank template was chosen instead of a
            // listed one.
            this.Respond(ResponseType.Yes);
        }

        private void OnUseTemplateCredentials(object sender, EventArgs args)
        {
            // The Visible check keeps the flag false when the checkbox is hidden, even if the
            // saved option left it checked.
            this.UseCredentialsFromTemplate = this.chkUseTemplateCredentials.Visible && this.chkUseTemplateCredentials.Active;
        }

        private void OnDialogClose(object sender, ResponseArgs args)
        {
            // Runs on every response, including Cancel, so the checkbox state is saved whenever
            // the dialog closes.
            OptionManager.OptionExtension.FrmSelectTemplateUseCredentialsFromTemplate = this.chkUseTemplateCredentials.Active;
        }

        private void OnSearch(object sender, EventArgs args)
        {
            // Each change to the search text updates the view's filter immediately.
            this.templatesView.Filter = this.txtSearch.Text;
        }
    }
}
