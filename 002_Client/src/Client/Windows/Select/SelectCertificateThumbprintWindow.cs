using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows.Select
{
    /// <summary>
    /// Lets the user choose one of his personal certificates (with a private key) and gives its thumbprint.
    /// </summary>
    public class SelectCertificateThumbprintWindow : BaseModalDialog
    {
        #region Constants
        private const int MODEL_COLUMN_SUBJECT = 0;
        private const int MODEL_COLUMN_ISSUER = 1;
        private const int MODEL_COLUMN_EXPIRATION = 2;
        private const int MODEL_COLUMN_THUMBPRINT = 3;
        #endregion

        #region Variables
        [Builder.Object] private readonly TreeView treeCertificates;
        [Builder.Object] private readonly Button butOk;

        private readonly ListStore storeCertificates = new ListStore(typeof(string), typeof(string), typeof(string), typeof(string));
        #endregion

        #region Constructors
        public SelectCertificateThumbprintWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private SelectCertificateThumbprintWindow(Builder builder) : base(builder.GetRawOwnedObject("SelectCertificateThumbprintWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.LoadCertificates();

            this.treeCertificates.Model = this.storeCertificates;
            this.treeCertificates.Selection.Changed += this.OnSelectionChanged;
            this.treeCertificates.RowActivated += this.OnRowActivated;
            this.butOk.Sensitive = false;
        }
        #endregion

        #region Properties
        public string Thumbprint
        {
            get
            {
                if (!this.treeCertificates.Selection.GetSelected(out var model, out var iter))
                {
                    return null;
                }

                return model.GetValue(iter, MODEL_COLUMN_THUMBPRINT) as string;
            }
        }
        #endregion

        #region Methods
        private void LoadCertificates()
        {
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);

            try
            {
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);

                foreach (var certificate in store.Certificates.Cast<X509Certificate2>().Where(c => c.HasPrivateKey).OrderBy(c => c.Subject))
                {
                    this.storeCertificates.AppendValues(certificate.GetNameInfo(X509NameType.SimpleName, false), certificate.GetNameInfo(X509NameType.SimpleName, true), certificate.NotAfter.ToShortDateString(), certificate.Thumbprint);
                }
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                LogManager.LogDebug(e);
            }
            finally
            {
                store.Close();
            }
        }
        #endregion

        #region Event Handlers
        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            if (this.butOk.Sensitive)
            {
                this.butOk.Click();
            }
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            this.butOk.Sensitive = !string.IsNullOrEmpty(this.Thumbprint);
        }
        #endregion
    }
}
