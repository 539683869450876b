using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using System;

namespace Client.Windows
{
    /// <summary>
    /// Writes a message to the support: sender, subject and text, and whether the data source information and the diagnostic go with it.
    /// </summary>
    public class RDMOSendSupportMessageWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly TextView txtBody;
        [Builder.Object] private readonly Entry txtFrom;
        [Builder.Object] private readonly Entry txtSubject;
        [Builder.Object] private readonly CheckButton chkSendDataSourceInfo;
        [Builder.Object] private readonly CheckButton chkSendDiagnostic;
        #endregion

        #region Constructor
        public RDMOSendSupportMessageWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private RDMOSendSupportMessageWindow(Builder builder) : base(builder.GetRawOwnedObject("RDMOSendSupportMessageWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Whether the information boxes are offered.
        /// </summary>
        public bool IncludeInfo
        {
            get { return this.chkSendDataSourceInfo.Visible; }
            set
            {
                this.chkSendDataSourceInfo.Visible = value;
                this.chkSendDiagnostic.Visible = value;
            }
        }

        public bool SendDataSourceInfo => this.IncludeInfo && this.chkSendDataSourceInfo.Active;

        public bool SendDiagnostic => this.IncludeInfo && this.chkSendDiagnostic.Active;
        #endregion

        #region Methods
        public void LoadInControls(EmailInfo emailInfo)
        {
            this.txtFrom.Text = emailInfo?.From ?? string.Empty;
            this.txtSubject.Text = emailInfo?.Subject ?? string.Empty;
            this.txtBody.Buffer.Text = emailInfo?.Body ?? string.Empty;
        }

        public EmailInfo SaveFromControls()
        {
            return new EmailInfo
            {
                From = this.txtFrom.Text.Trim(),
                Subject = this.txtSubject.Text.Trim(),
                Body = this.txtBody.Buffer.Text
            };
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
            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}
