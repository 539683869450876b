/*
 * Shows a connection's event-log options as check boxes. Values are copied from connection.Events
 * into the widgets when the view is built, and written back in Save. The constructor loads the
 * values first. It then enables the "warn if already opened" box only when the connection type
 * supports log-close in the mode it opens in (embedded or external), and shows a notice label when
 * it does not. The two toggle handlers keep each "comment is required" box enabled only while its
 * matching prompt box is checked.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using GLib;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections
{
    public class ConnectionVPNLogSettingsView : BaseConnectionSettingsView
    {
        [UI] readonly Label lblWarnIfAlreadyOpenedNotSupported = null;

        [UI] readonly CheckButton chkWarnIfAlreadyOpened = null;
        [UI] readonly CheckButton chkOpenCommentPrompt = null;
        [UI] readonly CheckButton chkOpenCommentIsRequired = null;
        [UI] readonly CheckButton chkCloseCommentPrompt = null;
        [UI] readonly CheckButton chkCloseCommentIsRequired = null;

        private readonly Connection connection;

        public ConnectionVPNLogSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect binds the [UI] fields, so it must run before LoadSettings or any widget
        /// access. The connection is stored before LoadSettings reads it.
        /// </summary>
        private ConnectionVPNLogSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.connection = connection;
            LoadSettings();

            // OpenEmbedded decides which support query applies. Any log-close mode other than None
            // counts as supported.
            chkWarnIfAlreadyOpened.Sensitive = this.connection.OpenEmbedded
                ? ConnectionTypeService.SupportLogCloseEmbedded(this.connection.ConnectionType, this.connection.ConnectionSubType) != ConnectionLogCloseMode.None
                : ConnectionTypeService.SupportLogCloseExternal(this.connection.ConnectionType, this.connection.ConnectionSubType) != ConnectionLogCloseMode.None;

            lblWarnIfAlreadyOpenedNotSupported.Visible = !chkWarnIfAlreadyOpened.Sensitive;
        }

        /// <summary>
        /// Copies all five check states back into connection.Events and returns true
        /// unconditionally, so this page adds no validation.
        /// </summary>
        public override bool Save()
        {
            this.connection.Events.WarnIfAlreadyOpened = chkWarnIfAlreadyOpened.Active;
            this.connection.Events.OpenCommentPrompt = chkOpenCommentPrompt.Active;
            this.connection.Events.OpenCommentIsRequired = chkOpenCommentIsRequired.Active;
            this.connection.Events.CloseCommentPrompt = chkCloseCommentPrompt.Active;
            this.connection.Events.CloseCommentIsRequired = chkCloseCommentIsRequired.Active;
            return true;
        }

        private void LoadSettings()
        {
            this.chkWarnIfAlreadyOpened.Active = this.connection.Events.WarnIfAlreadyOpened;
            this.chkOpenCommentPrompt.Active = this.connection.Events.OpenCommentPrompt;
            this.chkOpenCommentIsRequired.Active = this.connection.Events.OpenCommentIsRequired;
            this.chkCloseCommentPrompt.Active = this.connection.Events.CloseCommentPrompt;
            this.chkCloseCommentIsRequired.Active = this.connection.Events.CloseCommentIsRequired;
        }

        /// <summary>
        /// A required comment only makes sense with a prompt, so unchecking the prompt greys out
        /// the required box. The box's checked state is left as it is.
        /// </summary>
        private void OnPromptOpenToggle(object sender, EventArgs args)
        {
            chkOpenCommentIsRequired.Sensitive = chkOpenCommentPrompt.Active;
        }

        private void OnPromptCloseToggle(object sender, EventArgs args)
        {
            chkCloseCommentIsRequired.Sensitive = chkCloseCommentPrompt.Active;
        }
    }
}
