/*
 * Edits an HTML-editor document connection through an embedded MarkDownEditorView. The text is
 * loaded either from the connection's embedded private attachment or from Document.Data. Save
 * writes it back as UTF-8 bytes to whichever store the data source supports.
 */
using System;
using Daldevel.RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Client.Helpers;
using Client.Views.TextEditor.Markdown;
using Console = Daldevel.Log.Log;
using DocumentDataMode = Daldevel.RemoteDesktopManager.DocumentDataMode;
using PrivateAttachmentType = Daldevel.RemoteDesktopManager.PrivateAttachmentType;

namespace Client.Views.Connections.DocumentSettings
{
    [Daldevel.RemoteDesktopManager.Business.EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.HtmlEditorDocumentTypeDescriptor))]
    public class HTMLEditorDocumentSettingsView : BaseConnectionSettingsView
    {
        [Gtk.Builder.Object]
        private readonly Gtk.Box boxMain = null;

        private readonly Connection documentConnection = null;
        private readonly MarkDownEditorView markDownEditor = null;

        public HTMLEditorDocumentSettingsView(Connection documentConnection) : this(documentConnection, BuilderHelper.CreateBuilder())
        {
        }

        private HTMLEditorDocumentSettingsView(Connection documentConnection, Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.documentConnection = documentConnection;

            markDownEditor = new MarkDownEditorView();
            boxMain.Add(markDownEditor);

            var dataSource = ConnectionManager.DataSource;

            // The private attachment, looked up by the connection ID, is read only when the data
            // source supports it and Document.Data is null or empty. Otherwise Data is decoded
            // directly, and when neither source has content the editor stays empty.
            if (dataSource.Attachment.IsPrivateAttachmentSupported && ArrayUtils.IsNullOrEmpty(this.documentConnection.Document.Data))
            {
                var privateContent = AttachmentManager.ExportToBytesEmbeddedAttachment(dataSource.Engine, this.documentConnection.ID.ToString(), PrivateAttachmentType.None);

                if (privateContent != null)
                    LoadText(System.Text.Encoding.UTF8.GetString(privateContent));
            }
            else if (this.documentConnection.Document.Data != null)
            {
                LoadText(System.Text.Encoding.UTF8.GetString(this.documentConnection.Document.Data));
            }
        }

        public override bool Save()
        {
            if (ConnectionManager.DataSource.Attachment.IsPrivateAttachmentSupported)
            {
                // With private attachments supported, the text goes into EmbeddedDataInfo and Data
                // is cleared, so the constructor's attachment branch applies on the next load.
                documentConnection.EmbeddedDataInfo = new EmbeddedDataInfo()
                { Data = System.Text.Encoding.UTF8.GetBytes(markDownEditor.Text) };
                documentConnection.Document.Data = null;
                documentConnection.Document.DocumentDataMode = DocumentDataMode.PrivateAttachment;
            }
            else
            {
                // Otherwise the text is kept inline in Document.Data.
                documentConnection.Document.Data = System.Text.Encoding.UTF8.GetBytes(markDownEditor.Text);
                documentConnection.Document.DocumentDataMode = DocumentDataMode.Data;
            }

            return true;
        }

        private void LoadText(string text)
        {
            // CRLF is first collapsed to LF so that the second replace does not double it; for
            // example "a\r\nb" becomes "a", then Environment.NewLine, then "b".
            text = text.Replace("\r\n", "\n").Replace("\n", System.Environment.NewLine);
            markDownEditor.Text = text;
        }
    }
}
