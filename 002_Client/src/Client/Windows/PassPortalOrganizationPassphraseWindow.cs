/*
 * Asks for an organization passphrase in a plain entry and enables Ok only while the entry is
 * non-empty. Callers read Passphrase after the dialog closes.
 */
using Client.Helpers;
using Gtk;
using System;

namespace Client.Windows
{
    public class PassPortalOrganizationPassphraseWindow : BaseModalDialog
    {
        #region Widgets 

        [Builder.ObjectAttribute] private readonly Entry txtPassphrase;
        [Builder.ObjectAttribute] private readonly Button butOk;

        #endregion


        public PassPortalOrganizationPassphraseWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private PassPortalOrganizationPassphraseWindow(Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

        }

        #region Properties

        /// <summary>
        /// Returns the entry text as typed, with no trimming or checks beyond the emptiness rule on
        /// Ok.
        /// </summary>
        public String Passphrase => this.txtPassphrase.Text;

        #endregion

        #region Events

        private void OnPasswordChange(object sender, EventArgs args)
        {
            // Recomputed on each change, so clearing the entry disables Ok again.
            butOk.Sensitive = !string.IsNullOrEmpty(txtPassphrase.Text);
        }

        #endregion
    }
}
