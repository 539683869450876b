/*
 * Shows a PDF document connection's settings as two stack pages: the general page from
 * DefaultDocumentSettingsView, and an advanced grid with a PDF viewer choice limited to Native and
 * Default. Save stores the chosen viewer and then delegates to the general page's Save.
 */
using System;
using Client.Helpers;
using Client.Views.Connections.DocumentSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections.DocumentSettings
{
    [EditorForTypeDescriptor(typeof(PDFDocumentTypeDescriptor))]
    public class PDFDocumentSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Column of the cbMode model from which Save reads the PDFViewerType value.
        /// </summary>
        private const int MODEL_COLUMN_MODE = 1;

        [Gtk.Builder.Object]
        private readonly ComboBox cbMode = null;

        [Gtk.Builder.Object]
        private readonly Grid gridAdvanced = null;

        [Gtk.Builder.Object]
        private readonly Stack stackPages = null;

        private readonly Connection documentConnection = null;
        private readonly DefaultDocumentSettingsView defaultDocumentSettingsView = null;

        public PDFDocumentSettingsView(Connection documentConnection) : this(documentConnection, BuilderHelper.CreateBuilder()) { }

        private PDFDocumentSettingsView(Connection documentConnection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            BuilderHelper.Translate(gridAdvanced);

            this.documentConnection = documentConnection;

            defaultDocumentSettingsView = new DefaultDocumentSettingsView(documentConnection);

            stackPages.AddTitled(defaultDocumentSettingsView, Daldevel.RemoteDesktopManager.Properties.UIResources.gbGeneral, Daldevel.RemoteDesktopManager.Properties.UIResources.gbGeneral);
            stackPages.AddTitled(gridAdvanced, Daldevel.RemoteDesktopManager.Properties.UIResources.gbAdvanced, Daldevel.RemoteDesktopManager.Properties.UIResources.gbAdvanced);

            // The predicate compares each offered value with the connection's current viewer.
            EnumHelper.PopulateLocalized(cbMode, value => value == this.documentConnection.Document.PDFViewer, new[] { PDFViewerType.Native, PDFViewerType.Default });
        }

        public override bool Save()
        {
            // Without an active combo entry nothing is saved, not even the general page, and false
            // is returned.
            if (!cbMode.GetActiveIter(out var iter)) return false;

            documentConnection.Document.PDFViewer = (PDFViewerType)cbMode.Model.GetValue(iter, MODEL_COLUMN_MODE);

            // The viewer is stored before this call, so it stays set even if the general page's
            // Save returns false.
            return defaultDocumentSettingsView.Save();
        }

    }
}
