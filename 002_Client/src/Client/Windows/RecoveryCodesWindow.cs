using System;
using System.Collections.Generic;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// Edits the recovery codes of an entry's one-time password: the codes, and which of them were used.
    /// </summary>
    public class RecoveryCodesWindow : BaseModalDialog
    {
        #region Constants
        private const int COLUMN_CODE = 0;
        private const int COLUMN_USED = 1;
        #endregion

        #region Variables
        [Builder.Object] private readonly ListStore storeCodes;
        [Builder.Object] private readonly TreeView tvCodes;
        [Builder.Object] private readonly Entry txtCode;
        #endregion

        #region Constructor
        public RecoveryCodesWindow(RecoveryCodeItem[] recoveryCodes) : this(recoveryCodes, BuilderHelper.CreateBuilder())
        {
        }

        private RecoveryCodesWindow(RecoveryCodeItem[] recoveryCodes, Builder builder) : base(builder.GetRawOwnedObject("RecoveryCodesWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            foreach (RecoveryCodeItem item in recoveryCodes ?? Array.Empty<RecoveryCodeItem>())
            {
                this.storeCodes.AppendValues(item.Code, item.IsUsed);
            }
        }
        #endregion

        #region Properties
        public RecoveryCodeItem[] OTPRecoveryCodes
        {
            get
            {
                var items = new List<RecoveryCodeItem>();

                if (this.storeCodes.GetIterFirst(out TreeIter iter))
                {
                    do
                    {
                        items.Add(new RecoveryCodeItem
                        {
                            Code = (string)this.storeCodes.GetValue(iter, COLUMN_CODE),
                            IsUsed = (bool)this.storeCodes.GetValue(iter, COLUMN_USED)
                        });
                    }
                    while (this.storeCodes.IterNext(ref iter));
                }

                return items.ToArray();
            }
        }
        #endregion

        #region Methods
        private void OnAdd(object sender, EventArgs args)
        {
            string code = this.txtCode.Text.Trim();

            if (code.Length == 0)
            {
                return;
            }

            this.storeCodes.AppendValues(code, false);
            this.txtCode.Text = string.Empty;
        }

        private void OnRemove(object sender, EventArgs args)
        {
            if (this.tvCodes.Selection.GetSelected(out TreeIter iter))
            {
                this.storeCodes.Remove(ref iter);
            }
        }

        private void OnUsedToggled(object sender, ToggledArgs args)
        {
            if (this.storeCodes.GetIterFromString(out TreeIter iter, args.Path))
            {
                this.storeCodes.SetValue(iter, COLUMN_USED, !(bool)this.storeCodes.GetValue(iter, COLUMN_USED));
            }
        }
        #endregion
    }
}
