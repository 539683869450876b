using System;
using System.Linq;
using Client.Helpers;
using Gtk;
using LogManager = Daldevel.RemoteDesktopManager.Managers.LogManager;
using Microsoft.Azure.KeyVault;
using Microsoft.Azure.KeyVault.Models;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.Select
{
    /// <summary>
    /// Lets the user pick one of the secrets of an Azure key vault.
    /// </summary>
    public class SelectAzureKeyVaultEntryWindow : BaseModalDialog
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
        public SelectAzureKeyVaultEntryWindow(string url, string clientID, string clientSecret) : this(BuilderHelper.CreateBuilder())
        {
            this.Client = Daldevel.RemoteDesktopManager.Managers.AzureKeyVaultManager.InitializeClient(clientID, clientSecret);
            this.LoadSecrets(url);
        }

        private SelectAzureKeyVaultEntryWindow(Builder builder) : base(builder.GetRawOwnedObject("SelectAzureKeyVaultEntryWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        #region Properties
        public KeyVaultClient Client { get; }

        public SecretItem SelectedItem => this.GetSelectedItem();
        #endregion

        #region Methods
        private SecretItem GetSelectedItem()
        {
            if (!this.treeItems.Selection.GetSelected(out var model, out var iter))
                return null;

            return model.GetValue(iter, MODEL_COLUMN_ITEM) as SecretItem;
        }

        private void LoadSecrets(string url)
        {
            this.storeItems.Clear();

            try
            {
                var secrets = this.Client.GetSecretsAsync(url).GetAwaiter().GetResult();

                foreach (var secret in secrets.OrderBy(secret => secret.Identifier.Name))
                    this.storeItems.AppendValues(secret.Identifier.Name, secret.ContentType ?? string.Empty, secret);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
                UIManager.ShowErrorMessage(ex.Message);
            }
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
