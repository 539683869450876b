using System;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using LogManager = Daldevel.RemoteDesktopManager.Managers.LogManager;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Select
{
    /// <summary>
    /// Lets the user pick one of the entries of a Password Safe database.
    /// </summary>
    public class SelectPasswordSafeEntryWindow : BaseModalDialog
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
        public SelectPasswordSafeEntryWindow(string database) : this(BuilderHelper.CreateBuilder())
        {
            var passphrase = UIManager.ShowLoginPassword(database, null);
            if (string.IsNullOrEmpty(passphrase))
                return;

            try
            {
                this.PasswordSafeReader = new PasswordSafeReader(database, passphrase);

                foreach (var entry in this.PasswordSafeReader.Entries.OrderBy(entry => entry.Title))
                    this.storeItems.AppendValues(entry.Title, entry.UserName, entry);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
                UIManager.ShowErrorMessage(ex.Message);
            }
        }

        private SelectPasswordSafeEntryWindow(Builder builder) : base(builder.GetRawOwnedObject("SelectPasswordSafeEntryWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        #region Properties
        public PasswordSafeReader PasswordSafeReader { get; private set; }

        public string PasswordSafeName => this.GetSelectedItem()?.Title;

        public string PasswordSafeUuid => this.GetSelectedItem()?.Uuid;
        #endregion

        #region Methods
        private PasswordSafeEntry GetSelectedItem()
        {
            if (!this.treeItems.Selection.GetSelected(out var model, out var iter))
                return null;

            return model.GetValue(iter, MODEL_COLUMN_ITEM) as PasswordSafeEntry;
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
