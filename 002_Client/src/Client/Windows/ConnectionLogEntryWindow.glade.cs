/*
 * Detail view of one connection log record: the constructor copies each field of the entity into
 * its matching widget, and no handler here reads the widgets back. Null strings become empty text,
 * a null embedded flag shows as unchecked, and dates are formatted through ToText.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;

namespace Client.Windows
{
    public partial class ConnectionLogEntryWindow : BaseModalDialog
    {
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtConnection;
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtConnectionType;
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtGroup;
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtMessage;
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtStart;
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtEnd;
        [Gtk.Builder.Object]
        readonly Gtk.TextView txtNotes;
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtUsername;
        [Gtk.Builder.Object]
        readonly Gtk.CheckButton chkOpenEmbeddedTabbed;
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtDatabaseUser;
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtMachineName;
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtMessageType;
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtApplication;
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtHost;
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtVersion;
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtClosedBy;
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtCloseTime;
        [Gtk.Builder.Object]
        readonly Gtk.TextView txtOnOpenComment;
        [Gtk.Builder.Object]
        readonly Gtk.TextView txtOnCloseComment;

        public ConnectionLogEntryWindow(ConnectionLogEntity logEntity) : this(logEntity, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionLogEntryWindow(ConnectionLogEntity logEntity, Gtk.Builder b) : base(b.GetRawOwnedObject("MainWidget"))
        {
            // Autoconnect has to come before the assignments below, because it binds every widget
            // field they write to.
            b.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The ?? string.Empty fallback keeps null out of each Entry and TextView. For example,
            // a record with no group shows an empty Group field.
            this.txtConnection.Text = logEntity.ConnectionName ?? string.Empty;
            this.txtConnectionType.Text = logEntity.ConnectionTypeName ?? string.Empty;
            this.txtGroup.Text = logEntity.GroupName ?? string.Empty;
            this.txtMessage.Text = logEntity.Message ?? string.Empty;
            this.txtStart.Text = logEntity.StartDateTime.ToText();
            this.txtEnd.Text = logEntity.EndDateTime.ToText();
            // The entity's Comment goes to the notes box, not to either prompt view.
            this.txtNotes.Buffer.Text = logEntity.Comment ?? string.Empty;
            this.txtUsername.Text = logEntity.Username ?? string.Empty;
            // IsEmbedded is nullable here, and an unknown value displays as unchecked.
            this.chkOpenEmbeddedTabbed.Active = logEntity.IsEmbedded ?? false;
            this.txtDatabaseUser.Text = logEntity.LoggedUserName ?? string.Empty;
            this.txtMachineName.Text = logEntity.MachineName ?? string.Empty;
            // MessageType is shown by its enum name only when it is non-null and a defined
            // ConnectionLogMessage value. An undefined number would otherwise print as bare
            // digits, so it is left blank instead.
            this.txtMessageType.Text = (logEntity.MessageType != null && Enum.IsDefined(typeof(ConnectionLogMessage), logEntity.MessageType)
                ? ((ConnectionLogMessage)logEntity.MessageType).ToString()
                : string.Empty);
            this.txtApplication.Text = logEntity.Application ?? string.Empty;
            this.txtHost.Text = logEntity.HostName ?? string.Empty;
            this.txtVersion.Text = logEntity.Version ?? string.Empty;
            this.txtClosedBy.Text = logEntity.ManualClosedBy ?? string.Empty;
            this.txtCloseTime.Text = logEntity.ManualEndDateTime.ToText();
            // Prompt fills the open-comment view and ClosePrompt fills the close-comment view.
            this.txtOnOpenComment.Buffer.Text = logEntity.Prompt ?? string.Empty;
            this.txtOnCloseComment.Buffer.Text = logEntity.ClosePrompt ?? string.Empty;
        }
    }
}
