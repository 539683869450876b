/*
 * Edits where a document entry's content comes from: a file path or a web address. The constructor
 * binds the widgets, adjusts the stored data mode, then fills the mode combo, the path, the
 * credential flag and the read-only file details. Picking a mode in the combo caches the value in
 * documentDataMode and switches which buttons are shown, and Save writes that cached value back.
 * Save also rejects an empty path and, for every mode except Web, passes the path to
 * ConnectionManager.UpdateDocument.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.DocumentSettings
{
    [EditorForTypeDescriptor(typeof(CertificateDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(DefaultDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(EmailDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(ExcelDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(HtmlDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(ImageDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(OneNoteDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(PhonebookDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(PowerPointDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(RDDDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(RichTextEditorDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(SpreadsheetDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(TextEditorDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(TextPlainDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(VideoDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(VisioDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(WordDocumentTypeDescriptor))]
    public class DefaultDocumentSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Index of the combo model column that OnModeChanged reads to get the DocumentDataMode
        /// value of the active row.
        /// </summary>
        private const int MODEL_COLUMN_MODE = 1;
        [Builder.Object] private readonly Button butBrowse;
        [Builder.Object] private readonly Button butNavigate;
        [Builder.Object] private readonly CheckButton chkUseDefaultCredentials;
        [Builder.Object] private readonly ComboBox cbMode;
        [Builder.Object] private readonly Entry txtURI;
        [Builder.Object] private readonly Label lblFileSize;
        [Builder.Object] private readonly Label lblCreator;
        [Builder.Object] private readonly Label lblCreationDate;
        private readonly Connection documentConnection;
        private bool IsNew;
        private bool EmbedDataInXml;
        /// <summary>
        /// Mode currently picked in cbMode. Only OnModeChanged sets it, and Save copies it onto the
        /// document.
        /// </summary>
        private DocumentDataMode documentDataMode;

        public DefaultDocumentSettingsView(Connection documentConnection) : this(documentConnection, BuilderHelper.CreateBuilder(nameof(DefaultDocumentSettingsView)))
        {
        }

        private DefaultDocumentSettingsView(Connection documentConnection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Autoconnect has to run first so the Builder.Object fields and the signal handlers
            // are bound before any line below uses a widget.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.documentConnection = documentConnection;

            // InternalDocument is changed to Attached before LoadConnection runs. The combo is
            // filled without InternalDocument, so a stored InternalDocument would match no row in
            // the selection predicate.
            if (ConnectionManager.DataSource.Attachment.IsPrivateAttachmentSupported && IsNew
                || this.documentConnection.Document.DocumentDataMode == DocumentDataMode.InternalDocument)
            {
                this.documentConnection.Document.DocumentDataMode = DocumentDataMode.Attached;
            }

            LoadConnection();
        }

        public override bool Save()
        {
            // With no active mode row, nothing is written and Save reports failure.
            if (!cbMode.GetActiveIter(out var iter))
            {
                return false;
            }

            // Mode and credential flag are written before the filename check, so they stay on the
            // document even when the empty-path error below makes Save return false.
            documentConnection.Document.DocumentDataMode = documentDataMode;
            documentConnection.Document.UseWebDefaultCredentials = chkUseDefaultCredentials.Active;

            if (string.IsNullOrEmpty(txtURI.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheFilenameIsRequired);
                return false;
            }

            documentConnection.Document.Filename = txtURI.Text;

            // A Web address is kept only as Filename. Every other mode also passes the path to
            // ConnectionManager.UpdateDocument.
            if (documentDataMode != DocumentDataMode.Web)
            {
                ConnectionManager.UpdateDocument(documentConnection, txtURI.Text);
            }

            return true;
        }

        private void LoadConnection()
        {
            // A document with no filename yet counts as new.
            IsNew = string.IsNullOrEmpty(documentConnection.Document.Filename);
            EmbedDataInXml = documentConnection.Document.DocumentType == DocumentConnectionType.XmlOld;

            // Activates the row equal to the stored mode. InternalDocument goes in the same
            // argument slot where GeneralDocumentSettingsView passes its removedValues.
            cbMode.PopulateLocalized<DocumentDataMode>(value => value == documentConnection.Document.DocumentDataMode, new[] { DocumentDataMode.InternalDocument });

            txtURI.Text = documentConnection.Document.Filename;
            chkUseDefaultCredentials.Active = documentConnection.Document.UseWebDefaultCredentials;

            // Size is divided by 1024 while it is at least 1024 and a larger unit remains. For 3 *
            // 1024 * 1024 the loop runs twice and shows "3 MB", and it stops at TB however large
            // the value is.
            var fileSizeUnits = new[] { "B", "KB", "MB", "GB", "TB" };
            var fileSize = documentConnection.Document.Size;
            var unitIndex = 0;

            for (; fileSize >= 1024 && unitIndex < fileSizeUnits.Length - 1; unitIndex++, fileSize /= 1024)
            {
            }

            // A size of zero or less leaves the label blank.
            lblFileSize.Text = fileSize > 0 ? string.Format("{0:0.##} {1}", fileSize, fileSizeUnits[unitIndex]) : string.Empty;
            lblCreator.Text = documentConnection.CreatedBy;
            // A missing creation time shows as an empty label.
            lblCreationDate.Text = documentConnection.CreationDateTime?.ToString() ?? string.Empty;
        }

        private void OnModeChanged(object sender, System.EventArgs args)
        {
            if (!cbMode.GetActiveIter(out var iter))
            {
                return;
            }

            // Web shows the navigate button and the credential check box. Every other mode shows
            // the browse button instead.
            documentDataMode = (DocumentDataMode)cbMode.Model.GetValue(iter, MODEL_COLUMN_MODE);
            butNavigate.Visible = documentDataMode == DocumentDataMode.Web;
            butBrowse.Visible = !butNavigate.Visible;
            chkUseDefaultCredentials.Visible = documentDataMode == DocumentDataMode.Web;
            // Choosing a mode different from the one stored on the document clears the path.
            // Switching back to the stored mode does not restore it.
            if (documentConnection.Document.DocumentDataMode != documentDataMode)
            {
                txtURI.Text = string.Empty;
            }
        }

        private void OnButNavigate(object sender, System.EventArgs args)
        {
            // Errors from opening the browser are written only to the console, and the user sees
            // no message.
            try
            {
                WebBrowserService.OpenBrowser(txtURI.Text);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        private void OnButBrowse(object sender, System.EventArgs args)
        {
            if (documentConnection == null)
            {
                return;
            }

            // Each extension from DocumentTypeService becomes a glob pattern, e.g. "docx" becomes
            // "*.docx", so the dialog lists only matching files.
            FileFilter filter = new FileFilter();

            foreach (var patternFilter in DocumentTypeService.GetFilter(this.documentConnection))
            {
                filter.AddPattern("*." + patternFilter);
            }

            Gtk.FileChooserDialog fileChooser = new Gtk.FileChooserDialog(string.Empty,
                UIManager.GetCurrentModalWindow(), FileChooserAction.Open,
                UIResources.butCancel, ResponseType.Cancel,
                UIResources.butSelect, ResponseType.Ok)
            {
                Filter = filter
            };

            if (fileChooser.Run() == (int)ResponseType.Ok)
            {
                if (fileChooser.Filenames.Length == 0)
                {
                    return;
                }

                // Only the first selected file is taken.
                txtURI.Text = fileChooser.Filenames[0];
            }

            fileChooser.Destroy();
        }
    }
}
