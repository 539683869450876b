/*
 * Edits a text document connection whose content is stored as RTF. The constructor converts the
 * stored RTF to plain text for a TextView, and fills an advanced page with the size, creator,
 * creation date and a preview flag. A one-shot Buffer.Changed handler sets dataModified. Save
 * rewrites the content only when that flag is set, converting the text back to RTF and choosing
 * between a private attachment and inline Document.Data.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using Console = Daldevel.Log.Log;
using Client.Helpers;

namespace Client.Views.Connections.DocumentSettings
{
    [Daldevel.RemoteDesktopManager.Business.EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.TextRtfDocumentTypeDescriptor))]
    public class TextRTFDocumentSettingsView : BaseConnectionSettingsView
    {
        [Gtk.Builder.Object]
        private readonly CheckButton chkAllowPreview = null;

        [Gtk.Builder.Object]
        private readonly Grid gridAdvanced = null;

        [Gtk.Builder.Object]
        private readonly Label lblFileSize = null;

        [Gtk.Builder.Object]
        private readonly Label lblCreator = null;

        [Gtk.Builder.Object]
        private readonly Label lblCreationDate = null;

        [Gtk.Builder.Object]
        private readonly Stack stackPages = null;

        [Gtk.Builder.Object]
        private readonly TextView txtTextView = null;

        private readonly Connection documentConnection = null;

        private bool dataModified;

        public TextRTFDocumentSettingsView(Connection documentConnection) : this(documentConnection, BuilderHelper.CreateBuilder()) { }

        private TextRTFDocumentSettingsView(Connection documentConnection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            BuilderHelper.Translate(gridAdvanced);

            this.documentConnection = documentConnection;

            // The TextView's parent, not the view itself, becomes the text page.
            stackPages.AddTitled(txtTextView.Parent, Daldevel.RemoteDesktopManager.Properties.UIResources.gbText, Daldevel.RemoteDesktopManager.Properties.UIResources.gbText);
            stackPages.AddTitled(gridAdvanced, Daldevel.RemoteDesktopManager.Properties.UIResources.gbAdvanced, Daldevel.RemoteDesktopManager.Properties.UIResources.gbAdvanced);

            var dataSource = ConnectionManager.DataSource;

            // Uses the same source choice as HTML documents: the embedded attachment, looked up by
            // the connection ID, when it is supported and Data is null or empty, and otherwise
            // Document.Data.
            if (dataSource.Attachment.IsPrivateAttachmentSupported && ArrayUtils.IsNullOrEmpty(documentConnection.Document.Data))
            {
                txtTextView.Buffer.Text = RtfHelper.ToText(StringUtils.FromBytes(AttachmentManager.ExportToBytesEmbeddedAttachment(dataSource.Engine,
                    documentConnection.ID.ToString(), PrivateAttachmentType.None)));
            }
            else
            {
                txtTextView.Buffer.Text = RtfHelper.ToText(StringUtils.FromBytes(documentConnection.Document.Data));
            }

            // Divides the size by 1024 until it drops below 1024 or the last suffix is reached.
            // For example, 1536 gives "1.5 KB", 3145728 gives "3 MB", and a size of 0 leaves the
            // label empty.
            string[] Suffixes = new string[] { "B", "KB", "MB", "GB", "TB" };
            
            double len = this.documentConnection.Document.Size;
             
            int order = 0;
            while (len >= 1024 && order < Suffixes.Length - 1)
            {
                order++;
                len = len / 1024;
            }

            lblFileSize.Text = len > 0 ? $"{len:0.##} {Suffixes[order]}" : string.Empty;

            lblCreator.Text = this.documentConnection.CreatedBy;
            lblCreationDate.Text = this.documentConnection.CreationDateTime?.ToString() ?? string.Empty;

            chkAllowPreview.Active = this.documentConnection.Document.AllowPreview;

            // Subscribed after the buffer is filled, so loading the text above does not count as a
            // change.
            txtTextView.Buffer.Changed += OnDataChanged;
        }

        public override bool Save()
        {
            // The preview flag is saved even when the text is unchanged.
            documentConnection.Document.AllowPreview = chkAllowPreview.Active;

            if (!dataModified) return true;
            
            // An embedded data ID is assigned once, when it is missing, before the content is
            // written.
            if (string.IsNullOrEmpty(documentConnection.Document.EmbeddedDataID))
                documentConnection.Document.EmbeddedDataID =  Guid.NewGuid().ToString();
            
            // Templates and child connections keep the content inline in Document.Data, even when
            // private attachments are supported.
            if (ConnectionManager.DataSource.Attachment.IsPrivateAttachmentSupported &&
                !documentConnection.IsTemplate && !documentConnection.IsChild)
            {
                documentConnection.EmbeddedDataInfo = new EmbeddedDataInfo()
                    { Data = StringUtils.ToBytes(RtfHelper.ToRtf(txtTextView.Buffer.Text)) };
                documentConnection.Document.Data = null;
                documentConnection.Document.DocumentDataMode = DocumentDataMode.PrivateAttachment;
            }
            else
            {
                documentConnection.Document.Data = StringUtils.ToBytes(RtfHelper.ToRtf(txtTextView.Buffer.Text));
                documentConnection.Document.DocumentDataMode = DocumentDataMode.Data;
            }
            return true;
        }

        private void OnDataChanged(object sender, EventArgs args)
        {
            dataModified = true;

            // The first change is enough to set the flag, so the handler removes itself.
            txtTextView.Buffer.Changed -= OnDataChanged;
        }
    }
}
