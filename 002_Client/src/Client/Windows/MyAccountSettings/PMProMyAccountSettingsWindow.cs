/*
 * Manages a list of PMPro tokens in a modal dialog and writes the whole list back to the user
 * settings on Ok. Tokens are loaded into the tree view's ListStore sorted by user name, with each
 * row holding an icon, the user name, the workstation and the token object itself. Add and edit go
 * through the PMPro account editor, and remove asks for confirmation. The rows are the working
 * copy: the stored array is replaced from them only on Ok, and Cancel discards every change.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using System;
using System.Collections.Generic;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Client.Windows.MyAccountSettings
{
    public class PMProMyAccountSettingsWindow : BaseModalDialog
    {
        /// <summary>
        /// These are model column indexes. The first three also index the view's columns, and
        /// column 3 holds the PMProToken object that backs each row.
        /// </summary>
        private const int COLUMN_MODEL_IMAGE = 0;
        private const int COLUMN_MODEL_USERNAME = 1;
        private const int COLUMN_MODEL_WORKSTATION = 2;
        private const int COLUMN_MODEL_VALUE = 3;

        [Builder.Object]
        private readonly Button butAdd;
        [Builder.Object]
        private readonly Button butEdit;
        [Builder.Object]
        private readonly Button butOk;
        [Builder.Object]
        private readonly Button butRemove;
        [Builder.Object]
        private readonly TreeView tvAccounts;
        /// <summary>
        /// True when the dialog is used to pick an account, which lets a double-click confirm.
        /// </summary>
        private readonly bool isSelect;

        public PMProMyAccountSettingsWindow(bool isSelect)
            : this(isSelect, BuilderHelper.CreateBuilder())
        {
        }

        private PMProMyAccountSettingsWindow(bool isSelect, Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.isSelect = isSelect;

            tvAccounts.Columns[COLUMN_MODEL_IMAGE].Title       = String.Empty;
            tvAccounts.Columns[COLUMN_MODEL_USERNAME].Title    = UIResources.gbUserName;
            tvAccounts.Columns[COLUMN_MODEL_WORKSTATION].Title = UIResources.gbWorkstation;

            LoadPMProTokens(DataSourceService.UserSettings.PMProTokenArray);
        }

        private PMProToken PMProToken
        {
            get
            {
                ITreeModel model;
                TreeIter iter;

                // Reads the token object of the selected row; with no selection the result is
                // null.
                if (tvAccounts.Selection.GetSelected(out model, out iter))
                    return model.GetValue(iter, COLUMN_MODEL_VALUE) as PMProToken;

                return null;
            }
        }

        private PMProToken[] PMProTokenArray
        {
            get
            {
                List<PMProToken> tokenList = new List<PMProToken>();

                // Collects the tokens in current row order. Returning false from the callback
                // keeps the GTK walk going over every row.
                tvAccounts.Model.Foreach((model, path, iter) =>
                {
                    tokenList.Add(model.GetValue(iter, COLUMN_MODEL_VALUE) as PMProToken);
                    return false;
                });

                return tokenList.ToArray();
            }
        }

        private void LoadPMProTokens(PMProToken[] pmproTokens)
        {
            // Array.Sort reorders the passed array in place using an ordinal comparison, so
            // upper-case names come first: "Zoe" sorts ahead of "adam".
            Array.Sort(pmproTokens, (x1, y1) => string.CompareOrdinal(x1.UserName, y1.UserName));

            foreach (PMProToken token in pmproTokens)
            {
                ((ListStore)tvAccounts.Model).AppendValues(ImageResources.CredentialPMProSmall.ToPixbuf(), token.UserName, token.Workstation, token);
            }
        }

        private PMProToken EditPMProToken(PMProToken pmproToken, bool isNew)
        {
            // The editor receives every token in the list alongside the one being edited. A null
            // return means nothing is applied.
            return UIService.ShowPMProAccountEditor(PMProTokenArray, pmproToken, isNew);
        }

        private void
        OnButtonPress(object sender, ButtonPressEventArgs args)
        {
            if (isSelect && args.Event.Type == Gdk.EventType.DoubleButtonPress)
                butOk.Click();
        }

        private void OnAdd(object sender, EventArgs args)
        {
            // New tokens are appended at the end rather than sorted into place; the list is only
            // sorted on load.
            PMProToken token = EditPMProToken(new PMProToken(), true);

            if (token == null)
            {
                return;
            }

            ((ListStore)tvAccounts.Model).AppendValues(ImageResources.CredentialPMProSmall.ToPixbuf(), token.UserName, token.Workstation, token);
        }

        private void OnEdit(object sender, EventArgs args)
        {
            PMProToken token = EditPMProToken(this.PMProToken, false);

            if (token == null)
                return;

            ITreeModel model;
            TreeIter iter;

            // The editor result replaces the selected row's text columns and its token object; the
            // icon column is left as it was.
            if (!tvAccounts.Selection.GetSelected(out model, out iter))
                return;

            model.SetValue(iter, COLUMN_MODEL_USERNAME, token.UserName);
            model.SetValue(iter, COLUMN_MODEL_WORKSTATION, token.Workstation);
            model.SetValue(iter, COLUMN_MODEL_VALUE, token);
        }

        private void OnRemove(object sender, EventArgs args)
        {
            ITreeModel model;
            TreeIter iter;

            if (!tvAccounts.Selection.GetSelected(out model, out iter))
                return;

            // The confirmation text names the selected token. The row is removed only from the
            // list, and the stored settings wait for Ok.
            if (UIService.ShowConfirmationMessage(string.Format(MsgResources.DeleteThisXTokenEntry, this.PMProToken.UserName), false, System.Windows.Forms.MessageBoxIcon.Question))
                (model as ListStore)?.Remove(ref iter);
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            ITreeModel model;
            TreeIter iter;

            // Edit and Remove are sensitive only while a row is selected.
            butEdit.Sensitive = butRemove.Sensitive = tvAccounts.Selection.GetSelected(out model, out iter);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            DataSourceService.UserSettings.PMProTokenArray = PMProTokenArray;
            DataSourceService.SaveUserSettings();

            Respond(ResponseType.Ok);
            Hide();
        }
    }
}
