using System;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Models.SOLROTIA;
using Daldevel.RemoteDesktopManager.Constants;
using Gtk;

namespace Client.Windows.Select
{
    /// <summary>
    /// Lets the user pick one of the credential entries of a repository of the advanced data source, filtered by the name filter of the entry.
    /// </summary>
    public class SelectSOLROTIACredentialEntryWindow : BaseModalDialog
    {
        #region Constants
        private const int MODEL_COLUMN_ITEM = 2;
        #endregion

        #region Variables
        [Builder.Object] private readonly ListStore storeItems;
        [Builder.Object] private readonly TreeView treeItems;
        [Builder.Object] private readonly Button butOk;
        #endregion

        #region Constructors
        public SelectSOLROTIACredentialEntryWindow(RDMSConnectionDataSource dataSource, Guid repositoryId, Connection connection = null) : this(BuilderHelper.CreateBuilder())
        {
            var entries = dataSource.GetCredentialEntries(repositoryId) ?? new EntrySummary[0];
            var credentials = connection?.Credentials;

            this.IsFiltered = !string.IsNullOrEmpty(credentials?.SOLROTIAFilter);
            this.entries = this.IsFiltered ? entries.Where(entry => Matches(entry.Name, credentials)).ToArray() : entries;

            foreach (var entry in this.entries.OrderBy(entry => entry.Name))
                this.storeItems.AppendValues(entry.Name, string.Empty, entry);
        }

        private SelectSOLROTIACredentialEntryWindow(Builder builder) : base(builder.GetRawOwnedObject("SelectSOLROTIACredentialEntryWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        #region Properties
        public bool IsFiltered { get; }

        public EntrySummary SelectedEntry => this.GetSelectedItem();
        #endregion

        #region Methods
        private EntrySummary GetSelectedItem()
        {
            if (!this.treeItems.Selection.GetSelected(out var model, out var iter))
                return null;

            return model.GetValue(iter, MODEL_COLUMN_ITEM) as EntrySummary;
        }

        private readonly EntrySummary[] entries;

        public int GetEntriesCount()
        {
            return this.entries.Length;
        }

        public EntrySummary GetFilteredEntry()
        {
            return this.entries.FirstOrDefault();
        }

        private static bool Matches(string name, CredentialsConnection credentials)
        {
            var comparison = credentials.SOLROTIANameFilteringCaseSensitive == DefaultBoolean.True ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

            if (credentials.SOLROTIANameFilteringMode == SolrotiaNameFilteringMode.Equal)
                return string.Equals(name, credentials.SOLROTIAFilter, comparison);

            return (name ?? string.Empty).IndexOf(credentials.SOLROTIAFilter, comparison) >= 0;
        }
        #endregion

        #region UI Events
        private void OnTreeItemsSelectionChanged(object sender, EventArgs args)
        {
            this.butOk.Sensitive = this.GetSelectedItem() != null;
        }

        private void OnTreeItemsRowActivated(object sender, RowActivatedArgs args)
        {
            if (this.butOk.Sensitive)
                this.Respond(ResponseType.Ok);
        }
        #endregion
    }
}
