using System;
using System.Linq;
using Client.Helpers;
using Gtk;
using PasswordManagerAccess.Dashlane;

namespace Client.Windows.Select
{
    /// <summary>
    /// Lets the user pick one of the accounts of his Dashlane vault.
    /// </summary>
    public class SelectDashlaneEntryWindow : Client.Windows.BaseModalDialog
    {
        #region Constants
        private const int MODEL_COLUMN_ACCOUNT = 2;
        #endregion

        #region Variables
        [Builder.Object] private readonly ListStore storeAccounts;
        [Builder.Object] private readonly TreeView treeAccounts;
        #endregion

        #region Constructor
        public SelectDashlaneEntryWindow(Vault vault) : this(vault, BuilderHelper.CreateBuilder())
        {
        }

        private SelectDashlaneEntryWindow(Vault vault, Builder builder) : base(builder.GetRawOwnedObject("SelectDashlaneEntryWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            foreach (Account account in (vault?.Accounts ?? new Account[0]).OrderBy(a => a.Name, StringComparer.CurrentCultureIgnoreCase))
            {
                this.storeAccounts.AppendValues(account.Name ?? string.Empty, account.Username ?? string.Empty, account);
            }
        }
        #endregion

        #region Properties
        public Account SelectedAccount => this.treeAccounts.Selection.GetSelected(out ITreeModel model, out TreeIter iter) ? model.GetValue(iter, MODEL_COLUMN_ACCOUNT) as Account : null;
        #endregion

        #region UI Events
        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            if (this.SelectedAccount == null)
            {
                return;
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}
