/*
 * Lists backup data source names from RDMOManager and lets the user pick one, or add a new name
 * typed into the entry. The constructor only binds the widgets, so the caller must run
 * LoadDataSources before showing the dialog and can read SelectedDataSource afterwards.
 */
using System;
using Gtk;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Helpers;
using Client.Windows;
using Daldevel.Utils;

namespace Client.Windows.Select
{
    public class SelectRDMOBackupDataSourceWindow : BaseModalDialog
    {
        private const int MODEL_COLUMN_NAME = 0;

        #region Window Components

        [Builder.Object]
        private readonly TreeView listDataSource;

        [Builder.Object]
        private readonly ListStore storeDataSource;

        [Builder.Object]
        private readonly Entry txtBackupName;

        [Builder.Object]
        private readonly Button butCreate;

        [Builder.Object]
        private readonly Button butOk;

        #endregion

        #region Constructors

        public SelectRDMOBackupDataSourceWindow() : this(BuilderHelper.CreateBuilder())
        { }

        private SelectRDMOBackupDataSourceWindow(Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns null when no row is selected. OnSelectionChange treats null and empty alike and
        /// disables OK.
        /// </summary>
        public string SelectedDataSource
        {
            get
            {
                if (!listDataSource.Selection.GetSelected(out var iter))
                    return null;

                return (storeDataSource.GetValue(iter, MODEL_COLUMN_NAME)) as string;
            }
        }

        #endregion

        public bool LoadDataSources()
        {
            // Returns false only when the manager returns null; an empty collection still counts
            // as success. Names are URL-decoded before display, so SelectedDataSource returns the
            // decoded form.
            var dataSources = RDMOManager.GetBackupDataSources();

            if (dataSources == null)
                return false;

            foreach (var dataSource in dataSources)
            {
                storeDataSource.AppendValues(HttpUtility.UrlDecode(dataSource));
            }

            return true;
        }

        #region Events
        private void OnCreate(object sender, EventArgs args)
        {
            // Blank names are ignored, which matches butCreate being disabled for them.
            if (string.IsNullOrWhiteSpace(txtBackupName.Text))
                return;

            // The typed name is appended as is, without URL decoding, then selected and activated.
            // Activation emits row-activated, the signal OnSelect takes, which confirms once the
            // selection has enabled OK.
            var iterator = storeDataSource.AppendValues(txtBackupName.Text);
            listDataSource.Selection.SelectIter(iterator);
            listDataSource.ActivateRow(storeDataSource.GetPath(iterator), listDataSource.Columns[MODEL_COLUMN_NAME]);
        }

        private void OnBackupNameChange(object sender, System.EventArgs args)
        {
            butCreate.Sensitive = !string.IsNullOrWhiteSpace(txtBackupName.Text);
        }

        private void OnSelectionChange(object sender, System.EventArgs args)
        {
            butOk.Sensitive = !string.IsNullOrEmpty(SelectedDataSource);
        }

        private void OnSelect(object sender, RowActivatedArgs args)
        {
            if (butOk.Sensitive)
                butOk.Click();
        }

        #endregion
    }
}
