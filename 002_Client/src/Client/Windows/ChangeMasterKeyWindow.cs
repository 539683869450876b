using System;
using Client.Helpers;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// Asks twice for the new master key of a data source kept in a file; OK only when both match.
    /// </summary>
    public class ChangeMasterKeyWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Entry txtMasterKey;
        [Builder.Object] private readonly Entry txtConfirmMasterKey;
        [Builder.Object] private readonly Button butOk;
        #endregion

        #region Constructors
        public ChangeMasterKeyWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private ChangeMasterKeyWindow(Builder builder) : base(builder.GetRawOwnedObject("ChangeMasterKeyWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.UpdateOkState();
        }
        #endregion

        #region Properties
        public string MasterKey => this.txtMasterKey.Text;
        #endregion

        #region Event Handlers
        private void OnTxtConfirmMasterKeyChanged(object sender, EventArgs e)
        {
            this.UpdateOkState();
        }

        private void OnTxtMasterKeyChanged(object sender, EventArgs e)
        {
            this.UpdateOkState();
        }
        #endregion

        #region Methods
        private void UpdateOkState()
        {
            this.butOk.Sensitive = !string.IsNullOrEmpty(this.txtMasterKey.Text) && this.txtMasterKey.Text == this.txtConfirmMasterKey.Text;
        }
        #endregion
    }
}
