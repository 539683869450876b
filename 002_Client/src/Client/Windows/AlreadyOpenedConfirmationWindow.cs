using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using System;

namespace Client.Windows
{
    /// <summary>
    /// Tells who already has an entry opened, since when and from where, and asks whether to open it anyway.
    /// </summary>
    public class AlreadyOpenedConfirmationWindow : BaseModalDialog
    {
        #region Widgets

        [Gtk.Builder.Object] private readonly Gtk.Label lblSession;
        [Gtk.Builder.Object] private readonly Gtk.Label lblUserName;
        [Gtk.Builder.Object] private readonly Gtk.Label lblDatabaseUsername;
        [Gtk.Builder.Object] private readonly Gtk.Label lblConnectionUser;
        [Gtk.Builder.Object] private readonly Gtk.Label lblMachineName;
        [Gtk.Builder.Object] private readonly Gtk.Label lblOpenedSince;
        [Gtk.Builder.Object] private readonly Gtk.Label lblComment;

        #endregion

        public AlreadyOpenedConfirmationWindow(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private AlreadyOpenedConfirmationWindow(Connection connection, Gtk.Builder builder) : base(builder.GetRawOwnedObject("AlreadyOpenedConfirmationWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.Session = connection?.Name;
        }

        #region Properties

        public string Comment
        {
            get => this.lblComment.Text;
            set => this.lblComment.Text = value ?? string.Empty;
        }

        public string ConnectionUser
        {
            get => this.lblConnectionUser.Text;
            set => this.lblConnectionUser.Text = value ?? string.Empty;
        }

        public string DatabaseUsername
        {
            get => this.lblDatabaseUsername.Text;
            set => this.lblDatabaseUsername.Text = value ?? string.Empty;
        }

        public string MachineName
        {
            get => this.lblMachineName.Text;
            set => this.lblMachineName.Text = value ?? string.Empty;
        }

        public string OpenedSince
        {
            get => this.lblOpenedSince.Text;
            set => this.lblOpenedSince.Text = value ?? string.Empty;
        }

        public string Session
        {
            get => this.lblSession.Text;
            set => this.lblSession.Text = value ?? string.Empty;
        }

        public string UserName
        {
            get => this.lblUserName.Text;
            set => this.lblUserName.Text = value ?? string.Empty;
        }

        #endregion

        #region Events

        private void OnBtnOkClicked(object sender, EventArgs args)
        {
            this.Respond(Gtk.ResponseType.Ok);
            this.Hide();
        }

        private void OnBtnCancelClicked(object sender, EventArgs args)
        {
            this.Respond(Gtk.ResponseType.Cancel);
            this.Hide();
        }

        #endregion
    }
}
