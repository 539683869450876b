/*
 * Shows a connection's stored Markdown document as styled HTML in an embedded web view, with an
 * edit button above it. The constructor builds the button and web view, then calls LoadText, which
 * picks the document's stored bytes over the text passed in, normalises line endings through
 * PrepareText and renders the result with the CSS from GetStyle. After an edit, the button's
 * handler exports the document again and runs the same LoadText path.
 */
using System;
using System.Text;
using Client.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Helpers;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gdk;
using Gtk;
using Image = Gtk.Image;

namespace Client.Views.Embedded
{
    public class EmbeddedHTMLEditorView : BaseEmbeddedView
    {
        //~ Class member
        private readonly Button butEdit;
        private readonly WebView webView;

        public EmbeddedHTMLEditorView(EmbeddedConnectionResult embeddedConnectionResult, string text) : base(embeddedConnectionResult)
        {
            butEdit = new Button() { Image = new Image(ImageResources.RibbonEditSmall), Halign = global::Gtk.Align.Start };
            // Editing is skipped entirely when SecurityManager.EnableEdit refuses it; otherwise
            // the view reloads after the editor returns, so the page reflects whatever the editor
            // saved.
            butEdit.Clicked += (sender, args) =>
            {
                if (!SecurityManager.EnableEdit(Connection))
                {
                    return;
                }

                ActionManager.ShowConnectionEditor(new ConnectionEditorParameters()
                {
                    Connection = Connection
                });

                var newText = DocumentTypeService.ExportDocumentToString(Connection);

                LoadText(newText);
            };

            var ptr = WebView.NewWebView();
            // The native pointer from NewWebView is used twice: once as the WebView handle and
            // once to get its GTK view widget.
            webView = new WebView(ptr, WebView.webview_get_view(ptr));

            var mainBox = new global::Gtk.Box(global::Gtk.Orientation.Vertical, 5)
            { Expand = true, Hexpand = true, Vexpand = true, BorderWidth = 5 };
            webView.Vexpand = true;

            Add(mainBox);
            mainBox.Add(butEdit);
            mainBox.Add(webView);

            LoadText(text);

        }

        private string PrepareText(string text)
        {
            // Converts to LF first so CRLF is not doubled, then to the platform newline: "a\r\nb"
            // becomes "a\nb", and then "a" + Environment.NewLine + "b".
            return text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
        }

        private string GetStyle()
        {
            string style;
            // Only the first handbook stylesheet is used when any exist; a null or empty array
            // falls back to two embedded CSS resources concatenated in order.
            if (RootConnectionManager.RootConnection.Root.HandbookStyleSheets == null ||
                RootConnectionManager.RootConnection.Root.HandbookStyleSheets.Length == 0)
            {
                style = MarkdownHelper.GetResourceContent("Daldevel.RemoteDesktopManager.Resources.CSS.prism-okaidia.css");
                style += MarkdownHelper.GetResourceContent("Daldevel.RemoteDesktopManager.Resources.CSS.markdown-styles.css");
            }
            else
            {
                style = RootConnectionManager.RootConnection.Root.HandbookStyleSheets[0].Data;
            }

            return style;
        }

        private void LoadText(string text)
        {
            var ds = ConnectionManager.DataSource;

            // Stored content wins over the text argument. If private attachments are supported and
            // Document.Data is null or empty, the embedded attachment bytes are used when present.
            // Otherwise non-null Document.Data is used. The argument survives only when neither
            // source supplies bytes.
            if (ds.Attachment.IsPrivateAttachmentSupported && ArrayUtils.IsNullOrEmpty(Connection.Document.Data))
            {
                var att = AttachmentManager.ExportToBytesEmbeddedAttachment(ds.Engine, Connection.ID.ToString());
                if (att != null)
                {
                    text = PrepareText(Encoding.UTF8.GetString(att));
                }
            }
            else if (Connection.Document.Data != null)
            {
                text = PrepareText(Encoding.UTF8.GetString(Connection.Document.Data));
            }

            // A null text becomes an empty string so GenerateMarkdown always gets input, and the
            // page is rebuilt from scratch on every load.
            webView.LoadHtml(MarkdownHelper.GenerateMarkdown(text ?? string.Empty, GetStyle()));
            webView.ShowAll();
        }
    }
}
