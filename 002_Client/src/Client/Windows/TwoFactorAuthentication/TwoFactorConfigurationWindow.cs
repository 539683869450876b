/*
 * Lets a user pick and configure a two-factor type, either for a connection data source or for a
 * server user. After construction, the caller must call InitializeDataSourceMode or
 * InitializeServerMode, which store the TwoFactorInfo and the mode and then refresh the landing
 * view. A GTK stack switches between the landing view and a selection view: changing the combo
 * opens the selection view, and OnApply or OnCancel return to the landing view. OnApply clones
 * Info, finds the descriptor for the chosen type, gathers Duo settings when needed and prepares
 * the descriptor for the mode. It stores the clone in Info only if Configure succeeds.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using System;
using TreeModel = Gtk.TreeModel;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Client.Windows.TwoFactorAuthentication
{
    public class TwoFactorConfigurationWindow : BaseModalDialog
    {
        /// <summary>
        /// The factor types offered in the combo, in this order; CurrentTwoFactorType reads and
        /// matches each row's enum value in model column 1.
        /// </summary>
        private static readonly TwoFactorAuthenticationType[] INCLUDED_FACTORS =
            {
                TwoFactorAuthenticationType.Email,
                TwoFactorAuthenticationType.Google,
                TwoFactorAuthenticationType.Yubikey,
                TwoFactorAuthenticationType.SMS,
                TwoFactorAuthenticationType.Duo,
                TwoFactorAuthenticationType.Thales
            };

        [Builder.Object]
        private readonly Label lblFactor;

        [Builder.Object]
        private readonly Button butSettings;

        [Builder.Object]
        private readonly Button butTwoFactorGeneralSettings;

        [Builder.Object]
        private readonly Button butClose;

        [Builder.Object]
        private readonly Stack stackFactor;

        [Builder.Object]
        private readonly ComboBox cbFactor;

        public TwoFactorConfigurationWindow(ISecurityManager manager, TwoFactorAuthenticationType defaultAuthenticationType)
            : this(manager, defaultAuthenticationType, BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/TwoFactorAuthentication/TwoFactorConfigurationWindow.cs"))
        {
        }

        private TwoFactorConfigurationWindow(ISecurityManager manager, TwoFactorAuthenticationType defaultAuthenticationType, Builder builder)
            : base(builder.GetRawOwnedObject("TwoFactorConfigurationWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.DefaultAuthenticationType = defaultAuthenticationType;
            this.Manager = manager;

            this.cbFactor.PopulateLocalizedFromList<TwoFactorAuthenticationType>(INCLUDED_FACTORS, value => value == TwoFactorAuthenticationType.None);
        }

        public BaseConnectionDataSource DataSource { get; private set; }
        public TwoFactorAuthenticationType DefaultAuthenticationType { get; private set; }
        public TwoFactorInfo Info { get; private set; }
        public bool IsEmailTwoFactorAvailable { get; private set; }
        public ISecurityManager Manager { get; private set; }
        public TwoFactorUsageMode TwoFactorUsageMode { get; private set; }
        public UserEntity User { get; set; }

        public Guid UserInfoID { get; private set; }

        string UserName { get; set; }

        public void InitializeDataSourceMode(BaseConnectionDataSource dataSource, TwoFactorInfo info)
        {
            // A null data source is ignored and leaves the mode, Info and the view unchanged.
            if (dataSource == null)
            {
                return;
            }

            this.DataSource = dataSource;
            this.Info = info;
            TwoFactorUsageMode = TwoFactorUsageMode.ConnectionDataSource;

            SetUIFactorInfo();
        }

        public void InitializeServerMode(UserEntity user, TwoFactorInfo info, bool isEmailTwoFactorAvailable)
        {
            // The user and its UserSecurity must be non-null. Its ID is later passed to
            // InitializeServerMode and Configure, and its name feeds Duo initialisation and the
            // authenticator account name.
            this.UserInfoID = user.UserSecurity.ID;
            this.UserName = user.UserSecurity.Name;
            this.Info = info;
            this.User = user;
            this.IsEmailTwoFactorAvailable = isEmailTwoFactorAvailable;
            TwoFactorUsageMode = TwoFactorUsageMode.ServerView;

            SetUIFactorInfo();
        }

        /// <summary>
        /// Info must be set before this runs; it is called only from both Initialize methods and
        /// after a successful OnApply.
        /// </summary>
        private void SetUIFactorInfo()
        {
            TwoFactorAuthenticationType authenticationType = this.Info.AuthenticationType;

            this.lblFactor.Text = LocalizationManager.GetEnumText(authenticationType);
            // Settings is hidden for None. The general-settings button appears only for Duo and
            // Thales, with the enum name formatted into its label.
            this.butSettings.Visible = authenticationType != TwoFactorAuthenticationType.None;

            switch (authenticationType)
            {
                case TwoFactorAuthenticationType.Duo:
                case TwoFactorAuthenticationType.Thales:
                    this.butTwoFactorGeneralSettings.Label = string.Format(UIResources.butTwoFactorGeneralSettings, authenticationType);
                    this.butTwoFactorGeneralSettings.Visible = true;
                    break;

                default:
                    this.butTwoFactorGeneralSettings.Visible = false;
                    break;
            }

            // Selecting the matching combo row keeps the selection in step with Info.
            this.CurrentTwoFactorType = authenticationType;
        }

        TwoFactorAuthenticationType CurrentTwoFactorType
        {
            get
            {
                // Without an active row, None is returned.
                if (!this.cbFactor.GetActiveIter(out var iter))
                {
                    return TwoFactorAuthenticationType.None;
                }

                return (TwoFactorAuthenticationType)this.cbFactor.Model.GetValue(iter, 1);
            }
            set
            {
                // Foreach stops at the first row whose column 1 equals the value, because the
                // callback returns true. If no row matches, the selection is left as it was.
                this.cbFactor.Model.Foreach(
                    (model, path, iter) => 
                    {
                        if (model.GetValue(iter, 1) is TwoFactorAuthenticationType currentType && currentType == value)
                        {
                            this.cbFactor.SetActiveIter(iter);
                            return true;
                        }
                        return false;
                    });
            }
        }

        private void OnStackChanged(object sender, FocusChildSetArgs args)
        {
            // Close is enabled only on the landing view.
            this.butClose.Sensitive = this.stackFactor.VisibleChildName == "landingView";
        }

        private void OnChange(object sender, System.EventArgs args)
        {
            this.stackFactor.SetVisibleChildFull("twoFactorSelectView", StackTransitionType.None);
        }

        private void OnSettings(object sender, System.EventArgs args)
        {
            // Works on a clone with the default security manager and an empty ID. Info is replaced
            // only when Configure reports success, so a cancelled edit leaves it untouched.
            var info = Info.Clone();

            var descriptor = TwoFactorService.Find(info.AuthenticationType);
            if (descriptor.Configure(info, SecurityManager.DefaultManager, Guid.Empty))
            {
                this.Info = info;
            }
        }

        private void OnCancel(object sender, System.EventArgs args)
        {
            this.stackFactor.SetVisibleChildFull("landingView", StackTransitionType.None);
        }

        private void OnApply(object sender, System.EventArgs args)
        {
            var authenticationType = this.CurrentTwoFactorType;
            var info = this.Info.Clone();

            var descriptor = TwoFactorService.Find(authenticationType);

            // Email is refused when the caller reported it unavailable, before anything else is
            // changed.
            if (descriptor.AuthenticationType == TwoFactorAuthenticationType.Email && !this.IsEmailTwoFactorAvailable)
            {
                UIService.ShowValidationMessage(MsgResources.TheEmailIsRequired);
                return;
            }

            // Picking any type other than Duo clears the data source's stored Duo fields. This
            // happens before the Duo dialog and Configure, so it holds even if a later step
            // returns to the landing view.
            if (authenticationType != TwoFactorAuthenticationType.Duo && this.DataSource != null)
            {
                this.DataSource.DuoIntegrationKey = string.Empty;
                this.DataSource.DuoSecretKey = string.Empty;
                this.DataSource.DuoApiHostname = string.Empty;
                this.DataSource.DuoUsername = string.Empty;
            }

            // Returns false only when Duo settings had to be requested and that dialog was
            // cancelled; the selection view then closes.
            if (!ShowDuoSettings(descriptor))
            {
                this.OnCancel(sender, args);
                return;
            }

            switch (this.TwoFactorUsageMode)
            {
                case TwoFactorUsageMode.ConnectionDataSource:
                    descriptor.InitializeDataSourceMode(this.DataSource, info);
                    break;

                case TwoFactorUsageMode.ServerView:
                    // The cell phone is copied from the user's profile into the static
                    // SmsTwoFactorDescriptor.CellPhone before server-mode initialisation.
                    if (descriptor.AuthenticationType == TwoFactorAuthenticationType.SMS)
                    {
                        SmsTwoFactorDescriptor.CellPhone = this.User.UserProfile.CellPhone;
                    }
                    descriptor.InitializeServerMode(this.UserInfoID.ToString(), info, this.Manager);

                    if (descriptor.AuthenticationType == TwoFactorAuthenticationType.Duo)
                    {
                        ((DuoTwoFactorDescriptor)descriptor).DataSource = this.DataSource;
                    }
                    break;
            }

            // Duo descriptors in either mode are initialised with UserName, which only
            // InitializeServerMode sets.
            if (descriptor is DuoTwoFactorDescriptor duo)
            {
                duo.Initialize(this.UserName);
            }

            if (descriptor is GoogleAuthenticatorTwoFactorDescriptor)
            {
                // Account name preference is the data source name if it is not blank, else the
                // user name if it is not empty; otherwise info keeps its current AccountName. For
                // example, a data source name made only of spaces falls through to UserName.
                string googleDescriptionAccountName = this.DataSource?.Name;
                if (!string.IsNullOrWhiteSpace(googleDescriptionAccountName))
                {
                    info.AccountName = googleDescriptionAccountName;
                }
                else if (!string.IsNullOrEmpty(this.UserName))
                {
                    info.AccountName = this.UserName;
                }
            }

            // With no data source the comparison is between null and an enum value, which is
            // false.
            info.IsSOLROTIATwoFactor = this.DataSource?.DataSourceType == DataSourceType.SOLROTIA;


            // Configure works on the clone. On failure the dialog returns to the landing view and
            // Info keeps its previous value.
            if (!descriptor.Configure(info, this.Manager, this.UserInfoID))
            {
                this.OnCancel(sender, args);
                return;
            }

            this.Info = info;
            this.SetUIFactorInfo();
            this.stackFactor.SetVisibleChildFull("landingView", StackTransitionType.None);
        }

        private void OnGeneralSettings(object sender, System.EventArgs args)
        {
            // Only Duo has a general-settings action here; any other type returns without doing
            // anything.
            if (CurrentTwoFactorType == TwoFactorAuthenticationType.Duo)
            {
                this.ShowDuoSettings();
                return;
            }
        }

        /// <summary>
        /// Returns true if DUO settings are ok or were set properly, else false if cancel was pressed.
        /// </summary>
        private bool ShowDuoSettings(BaseTwoFactorDescriptor descriptor)
        {
            // Only a Duo choice in data source mode can prompt. The dialog opens when the
            // integration key, secret key or hostname is empty, and its result is returned.
            if (this.TwoFactorUsageMode == TwoFactorUsageMode.ConnectionDataSource && descriptor.AuthenticationType == TwoFactorAuthenticationType.Duo)
            {
                if (string.IsNullOrEmpty(this.DataSource.DuoIntegrationKey) || string.IsNullOrEmpty(this.DataSource.DuoSecretKey) || string.IsNullOrEmpty(this.DataSource.DuoApiHostname))
                {
                    return ShowDuoSettings();
                }
            }
            return true;
        }

        private bool ShowDuoSettings()
        {
            // Passing the username selects the constructor that keeps the username field visible,
            // so DuoSettingsWindow requires one. Public IP validation is passed as true with its
            // checkbox hidden.
            var duoSettingsWindow = new DuoSettingsWindow(this.DataSource.DuoIntegrationKey, this.DataSource.DuoSecretKey, this.DataSource.DuoApiHostname, this.DataSource.DuoUsername, true)
            {
                ShowPublicIPValidation = false
            };

            try
            {
                // Any response other than Accept leaves the data source untouched and returns
                // false.
                if (duoSettingsWindow.Run() != (int)ResponseType.Accept)
                {
                    return false;
                }

                this.DataSource.DuoIntegrationKey = duoSettingsWindow.DuoIntegrationKey;
                this.DataSource.DuoSecretKey = duoSettingsWindow.DuoSecretKey;
                this.DataSource.DuoApiHostname = duoSettingsWindow.DuoApiHostname;
                this.DataSource.DuoUsername = duoSettingsWindow.DuoUsername;
                return true;
            }
            finally
            {
                // Destroy runs on every path, including the early return and any exception.
                duoSettingsWindow.Destroy();
            }
        }
    }
}
