/*
 * Collects a list of files to import and where to put them, at the root or in the current folder.
 * Add opens a multi-select file chooser filtered by ImportFilter and appends each chosen path to
 * storeImports. FilesList reads those paths back, and SelectedFolder holds the target folder.
 * Setting CurrentFolder first is what makes the folder option available.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Windows;
using Daldevel.Utils;
using Gtk;
using Client.Helpers;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class SelectImportFileWindow : BaseModalDialog
    {
        [Builder.Object]
        private readonly RadioButton radImportInRoot;
        [Builder.Object]
        private readonly RadioButton radImportInFolder;
        [Builder.Object]
        private readonly Label lblFolderName;
        [Builder.Object]
        private readonly Button butRemove;
        [Builder.Object]
        private readonly TreeView treeImports;
        [Builder.Object]
        private readonly ListStore storeImports;

        public String[] FilesList
        {
            get
            {
                var files = new List<String>();
                this.storeImports.Foreach((model, path, iter) =>
                {
                    // Column 0 of each row holds a full file path; returning false keeps Foreach
                    // going over every row.
                    files.Add((String)model.GetValue(iter, 0));
                    return false;
                });
                return files.ToArray();
            }
        }

        public String CurrentFolder
        {
            get => this.lblFolderName.Text;
            set
            {
                this.lblFolderName.Text = value;
                // With no folder name, the folder option stays disabled and the import can only
                // target the root.
                this.radImportInFolder.Sensitive = !String.IsNullOrEmpty(value);
            }
        }

        /// <summary>
        /// An empty string here means "import in root".
        /// </summary>
        public String SelectedFolder => this.radImportInFolder.Active ? this.CurrentFolder : String.Empty;

        public String[] ImportFilter { get; set; }

        public SelectImportFileWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private SelectImportFileWindow(Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // Set on the label directly, not through CurrentFolder, so the folder radio keeps the
            // sensitivity defined in the builder file.
            this.lblFolderName.Text = String.Empty;
        }

        private void OnAdd(object sender, EventArgs args)
        {
            if (this.ImportFilter == null)
            {
                // Only filled in on the first Add if the caller has not supplied a filter, so a
                // caller-set ImportFilter always wins.
                this.ImportFilter = ApplicationManager.Descriptor.ImportFilter;
            }

            var dialog = new FileChooserDialog(String.Empty, UIManager.GetCurrentModalWindow(), FileChooserAction.Open, UIResources.lblCancel, ResponseType.Cancel, UIResources.lblOpen, ResponseType.Accept)
            {
                Filter = new FileFilter(),
                SelectMultiple = true
            };
            dialog.SetCurrentFolder(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
            // Each extension becomes a glob pattern, so `rdm` becomes `*.rdm`.
            Array.ForEach(this.ImportFilter, ext => dialog.Filter.AddPattern("*." + ext));

            try
            {
                if (dialog.Run() != (Int32)ResponseType.Accept)
                {
                    return;
                }

                dialog.Filenames.ForEach(filename => this.storeImports.AppendValues(filename));
            }
            finally
            {
                // The dialog is destroyed whether the user accepts, cancels or an exception is
                // thrown.
                dialog.Destroy();
            }
        }

        private void OnRemove(object sender, EventArgs args)
        {
            if (!this.treeImports.Selection.GetSelected(out var iter))
            {
                return;
            }

            this.storeImports.Remove(ref iter);
        }

        private void OnSelectionChange(object sender, EventArgs args)
        {
            // Remove is enabled only while a row is selected, which matches the early return in
            // OnRemove.
            this.butRemove.Sensitive = this.treeImports.Selection.GetSelected(out var iter);
        }
    }
}
