/*
 * Edits an RDMS connection data source through a GTK view loaded from a builder, with an embedded
 * private vault page that is loaded, saved and validated alongside the other fields. The
 * constructor wires the builder widgets, adjusts the notebook pages, then fills the widgets from
 * the data source or from defaults and computes which controls are enabled. Check and combo
 * handlers recompute those enabled states from the current widget values. Save and the connection
 * test both copy widget values into a data source through the same routine. Save writes into the
 * edited instance and first keeps a clone of its previous settings, while the test writes into a
 * fresh instance and leaves the edited one unchanged.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.DataSources
{
    public class RDMSConnectionView : BaseDataSourceView
    {
        #region Fields

        /// <summary>
        /// Index of the list-store column from which the Current* properties read the enum value of
        /// the active combo row; it must match the column the stores keep their values in.
        /// </summary>
        private const int STORE_OBJECT_COLUMN = 1;

#pragma warning disable 649
        #region object from builder file

        /// <summary>
        /// These fields are never assigned in code, hence the 649 suppression; Autoconnect in the
        /// constructor fills them from the builder objects.
        /// </summary>
        [Builder.Object]
        private readonly Box boxPowerShell;
        [Builder.Object]
        private readonly Image imgGeneral;
        [Builder.Object]
        private readonly Image imgAdvanced;
        [Builder.Object]
        private readonly Image imgPS;
        [Builder.Object]
        private readonly Label lblUserName;
        [Builder.Object]
        private readonly Label lblPassword;        
        [Builder.Object]
        private readonly Entry txtName;
        [Builder.Object]
        private readonly Entry txtPowerShellID;
        [Builder.Object]
        private readonly ComboBox cbHost;
        [Builder.Object]
        private readonly ComboBox cbUsername;

        [Builder.Object]
        private readonly Button butManageCache;

        [Builder.Object]
        private readonly CheckButton ckbOffice365;
        [Builder.Object]
        private readonly CheckButton chkPromptForCredentials;
        [Builder.Object]
        private readonly CheckButton chkAlwaysAskPassword;
        [Builder.Object]
        private readonly CheckButton ckbAutoOffline;
        [Builder.Object]
        private readonly CheckButton ckbPromptOfflineMode;
        [Builder.Object]
        private readonly SpinButton sbAutoRefresh;
        [Builder.Object]
        private readonly SpinButton sbConnectionTimeout;
        [Builder.Object]
        private readonly ComboBox cbAzureInteractiveMode;
        [Builder.Object]
        private readonly ComboBox cbCachingMode;
        [Builder.Object]
        private readonly ComboBox cbPingOnlineMethod;
        [Builder.Object]
        private readonly ListStore storeAzureInteractiveMode;
        [Builder.Object]
        private readonly ListStore cachingModeStore;
        [Builder.Object]
        private readonly ListStore pingOnlineMethodStore;
        [Builder.Object]
        private readonly ListStore hostStore;
        [Builder.Object]
        private readonly ListStore remoteToolsAccessModeStore;
        [Builder.Object]
        private readonly ListStore usernameStore;
        [Builder.Object]
        private readonly Notebook notebook;

        #endregion
#pragma warning restore 649

        /// <summary>
        /// Wrappers around raw builder objects, created in the constructor before LoadDataSource,
        /// which writes their Password values.
        /// </summary>
        private readonly PasswordEntry txtPowerShellPassword;
        private readonly PasswordEntry txtPassword;

        /// <summary>
        /// Inserted as notebook page 1; its load, save, validation and control-state calls are made
        /// from the matching methods of this view.
        /// </summary>
        private readonly PrivateVaultDataSourceView privateVaultView;

        private RDMSConnectionDataSource dataSourceTemp;

        #endregion
#region constructor

        public RDMSConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly)
            : this(dataSource, isReadOnly, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect runs first because every later step touches builder fields. With a null data
        /// source the constructor stops after wiring the widgets, so the vault page, the password
        /// entries and the loaded values are never created.
        /// </summary>
        private RDMSConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly, Builder builder)
            :
            base(builder.GetRawOwnedObject("MainView"))
        {
            builder.Autoconnect(this);

            ConnectionDataSource = dataSource;
            if (ConnectionDataSource == null)
            {
                return;
            }
            
            privateVaultView = new PrivateVaultDataSourceView(dataSource);
            notebook.InsertPage(privateVaultView, new Gtk.Label{Text = "[Private Vault]", Name = "gbPrivateVault"},1) ;
            
            // Outside the enterprise edition the PowerShell tab is removed, but its widgets are
            // still loaded and saved.
            if (!RegistrationManager.IsEnterpriseEdition)
            {
                notebook.RemovePage(notebook.PageNum(boxPowerShell));
            }
            
            // The notebook pages are settled before translation and the read-only pass run over
            // the view.
            BuilderHelper.Translate(this);

            if (isReadOnly)
            {
                BuilderHelper.SetReadOnly(this);
            }
		
            txtPowerShellPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPowerShellPassword"));
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"));

            LoadDataSource(ConnectionDataSource);
        }

#endregion

#region override properties
	public override DataSourceType DataSourceType
	{
		get { return DataSourceType.RDMS; }
	}
#endregion

#region Private Static Helper Properties

        /// <summary>
        /// The placeholder is offered in the username combo so the user can choose it instead of
        /// typing a fixed name.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<string> AvailableUserNames
        {
            // Placeholders are provided as a courtesy to users.
            get
            {
                return new[] { "%username%" };
            }
        }

#endregion

#region Private Properties

        /// <summary>
        /// When no row is active this falls back to WindowsCurrentUserLogin, a value not in the
        /// list LoadDataSource offers.
        /// </summary>
        private AzureInteractiveMode CurrentAzureInteractiveMode
        {
            get
            {
                TreeIter iter;
                return
                    cbAzureInteractiveMode.GetActiveIter(out iter)
                        ? (AzureInteractiveMode)storeAzureInteractiveMode.GetValue(iter, STORE_OBJECT_COLUMN)
                        : AzureInteractiveMode.WindowsCurrentUserLogin;
            }
        }

        /// <summary>
        /// With no active row, the stored setting of the data source is kept, so saving does not
        /// change the caching type.
        /// </summary>
        private SessionCachingType CurrentCachingMode
        {
            get
            {
                TreeIter iter;
                return cbCachingMode.GetActiveIter(out iter) ? (SessionCachingType)cachingModeStore.GetValue(iter, STORE_OBJECT_COLUMN) : ConnectionDataSource.SessionCachingType;
            }
        }

        /// <summary>
        /// The fallback reads the edited data source even when the test saves into a fresh one.
        /// </summary>
        private PingOnlineMethod CurrentPingMethod
        {
            get
            {
                TreeIter iter;
                return cbPingOnlineMethod.GetActiveIter(out iter) ? (PingOnlineMethod)pingOnlineMethodStore.GetValue(iter, STORE_OBJECT_COLUMN) : DataSource.PingOnlineMethod;
            }
        }	
        /// <summary>
        /// The as-cast gives null for any other data source type, and LoadDataSource then uses its
        /// default values.
        /// </summary>
        private RDMSConnectionDataSource DataSource
        {
            get
            {
                return ConnectionDataSource as RDMSConnectionDataSource;
            }
        }

#endregion

#region Override Methods
        /// <summary>
        /// The clone is taken before SaveDataSource overwrites the fields, so OfflineCacheDirty
        /// receives the settings as they were before the edit.
        /// </summary>
        public override void Save()
        {
            var oldDataSource = DataSource.Clone();
            SaveDataSource(DataSource);
            DataSource.OfflineCacheDirty(oldDataSource);
        }

        public override bool ValidateDataSource()
        {
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheNameIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(cbHost.Entry.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                return false;
            }


            // No message is shown here on failure, unlike the two checks above.
            if (!ValidationHelper.IsValidWebUrlWithMessage(cbHost.Entry.Text))
            {
                return false;
            }

            if (cbHost.Entry.Text.StartsWith("http://"))
            {
                UIManager.ShowWarningMessage(MsgResources.HttpConnectionsAreInsecureItWouldCompromiseSecurity);
            }

            if (!privateVaultView.ValidateDataSource())
            {
                notebook.Page = 2;
                return false;
            }
            
            return true;
        }
#endregion
#region Private Methods

        /// <summary>
        /// Section icons and the username placeholder are set first, then the fields are filled
        /// from the data source or from defaults. SetControlStates runs last, because it reads the
        /// check and combo values set here.
        /// </summary>
        private void LoadDataSource(BaseConnectionDataSource connectionDataSource)
        {
            imgGeneral.Pixbuf = ImageResources.GetSectionImage(SvgNames.SOLROTIA).ToPixbuf();
            imgAdvanced.Pixbuf = ImageResources.GetSectionImage(SvgNames.SOLROTIA).ToPixbuf();
            imgPS.Pixbuf = ImageResources.GetSectionImage(SvgNames.PowerShell).ToPixbuf();

            var availableAzureInteractiveMode = new System.Collections.Generic.List<AzureInteractiveMode>
                        {
                            AzureInteractiveMode.Native
                        };

            // The Native mode is always offered, and WindowsIntegratedAuthentication is offered
            // only when this policy flag is set.
            if (PolicyManager.Policy.DisableAzureInteractivePersistentLogin)
            {
                availableAzureInteractiveMode.Add(AzureInteractiveMode.WindowsIntegratedAuthentication);
            }

            foreach (var userName in AvailableUserNames)
            {
                usernameStore.AppendValues(userName);
            }

            if (DataSource != null)
            {
                txtName.Text = DataSource.Name;
                cbUsername.Entry.Text = DataSource.UserName;
                txtPassword.Password = DataSource.Password;
                chkAlwaysAskPassword.Active = DataSource.PromptForPassword;
                chkPromptForCredentials.Active = DataSource.PromptForUserName;

                ckbOffice365.Active = DataSource.UseAzureADAuthentication;
                txtPowerShellID.Text = DataSource.ScriptingTenantID;
                txtPowerShellPassword.Password = DataSource.ScriptingApplicationPassword;
                
                cbHost.Entry.Text = DataSource.Server;

                // Each predicate selects the combo entry equal to the stored value.
                EnumHelper.PopulateLocalized(cbCachingMode, value => value == DataSource.SessionCachingType, SessionCachingType.Required);
                EnumHelper.PopulateLocalized(cbPingOnlineMethod, value => value == DataSource.PingOnlineMethod, PingOnlineMethod.TcpPing, PingOnlineMethod.Icmp);

                ckbPromptOfflineMode.Active = DataSource.PromptForOfflineMode;

                // This runs after Server is copied in, so an empty stored server shows
                // DefaultServerName, and saving unchanged stores that name.
                if (String.IsNullOrEmpty(cbHost.Entry.Text))
                {
                    cbHost.Entry.Text = RDMSConnectionDataSource.DefaultServerName;
                }

                sbConnectionTimeout.Value = DataSource.Timeout;
                sbAutoRefresh.Value = DataSource.AutoRefreshInterval;
                ckbAutoOffline.Active = DataSource.AutoGoOffline;

                EnumHelper.PopulateLocalized(cbAzureInteractiveMode, value => value == DataSource.AzureInteractiveMode, availableAzureInteractiveMode.ToArray());

            }
            else
            {
                // Without an RDMS data source the defaults are a 5-unit timeout, auto refresh 0,
                // AlwaysKeepLatest caching, the Default ping method and WindowsCurrentUserLogin.
                // The Azure AD, PowerShell and host widgets keep their builder values.
                txtName.Text = string.Empty;
                cbUsername.Entry.Text = string.Empty;
                txtPassword.Password = string.Empty;
                chkAlwaysAskPassword.Active = false;
                chkPromptForCredentials.Active = false;

                EnumHelper.PopulateLocalized(cbCachingMode, value => value == SessionCachingType.AlwaysKeepLatest, SessionCachingType.Required);
                EnumHelper.PopulateLocalized(cbPingOnlineMethod, value => value == PingOnlineMethod.Default, PingOnlineMethod.TcpPing, PingOnlineMethod.Icmp);

                ckbPromptOfflineMode.Active = false;

                sbConnectionTimeout.Value = 5;
                sbAutoRefresh.Value = 0;
                ckbAutoOffline.Active = false;

                EnumHelper.PopulateLocalized(cbAzureInteractiveMode, value => value == AzureInteractiveMode.WindowsCurrentUserLogin, availableAzureInteractiveMode.ToArray());
            }
            
            // The vault view receives the uncast parameter, not the RDMS-cast property.
            privateVaultView.LoadDataSource(connectionDataSource);
            
            SetControlStates();
        }

        /// <summary>
        /// The stored password can be edited only when Azure AD is off, DataSourceManager allows
        /// saving the password, and credential prompting is off. For example, checking Office 365
        /// disables the password field, the always-ask check and the credential-prompt check, and
        /// shows the Azure mode combo. NeverCache disables the offline-mode prompt.
        /// </summary>
        private void SetControlStates()
        {
            chkAlwaysAskPassword.Sensitive = !ckbOffice365.Active && DataSourceManager.CanSaveDataSourcePassword(ConnectionDataSource) && !chkPromptForCredentials.Active;
            chkPromptForCredentials.Sensitive = !ckbOffice365.Active;
            cbUsername.Sensitive = !chkPromptForCredentials.Active;
            lblUserName.Sensitive = !chkPromptForCredentials.Active;
            txtPassword.Sensitive = !chkAlwaysAskPassword.Active && !ckbOffice365.Active &&
                                    DataSourceManager.CanSaveDataSourcePassword(ConnectionDataSource) &&
                                    !chkPromptForCredentials.Active;
            lblPassword.Sensitive = !chkAlwaysAskPassword.Active && !ckbOffice365.Active &&
                                    DataSourceManager.CanSaveDataSourcePassword(ConnectionDataSource) &&
                                    !chkPromptForCredentials.Active;
            ckbPromptOfflineMode.Sensitive = CurrentCachingMode != SessionCachingType.NeverCache;

            butManageCache.Visible = OfflineManager.IsManageCacheSupported;

            cbAzureInteractiveMode.Visible = ckbOffice365.Active;            
            
            privateVaultView.SetControlStates();
        }

        /// <summary>
        /// Shared by Save, which passes the edited data source, and by the connection test, which
        /// passes a new one.
        /// </summary>
        private void SaveDataSource(RDMSConnectionDataSource dataSource)
        {
            if (dataSource == null)
            {
                return;
            }

            dataSource.Name = txtName.Text;

            // Prompting for credentials stores an empty user name in place of the typed one.
            if (chkPromptForCredentials.Active)
            {
                dataSource.UserName = string.Empty;
            }
            else
            {
                dataSource.UserName = cbUsername.Entry.Text;
            }
            // A stored password is dropped when the password is asked each time or Azure AD is
            // used.
            if (chkAlwaysAskPassword.Active || ckbOffice365.Active)
            {
                dataSource.Password = string.Empty;
            }
            else
            {
                dataSource.Password = txtPassword.Password;
            }
            dataSource.PromptForUserName = chkPromptForCredentials.Active;
            // The check counts only while it is sensitive. With prompt-for-credentials checked,
            // SetControlStates disables always-ask, so PromptForPassword is saved as false even if
            // that box stays checked.
            dataSource.PromptForPassword = chkAlwaysAskPassword.Active && chkAlwaysAskPassword.Sensitive;
           
            dataSource.Server = cbHost.Entry.Text;
            dataSource.SessionCachingType = CurrentCachingMode;
            // NeverCache gives plain Online. Any other caching type combines the Ping, Reconnect
            // and OfflineStatusRestore flags.
            dataSource.OfflineMode = CurrentCachingMode == SessionCachingType.NeverCache
                ? OfflineMode.Online
                : OfflineMode.Ping | OfflineMode.Reconnect | OfflineMode.OfflineStatusRestore;
            dataSource.PromptForOfflineMode = ckbPromptOfflineMode.Active;
            dataSource.PingOnlineMethod = CurrentPingMethod;
            dataSource.Timeout = sbConnectionTimeout.ValueAsInt;
            dataSource.AutoRefreshInterval = sbAutoRefresh.ValueAsInt;
            dataSource.AutoGoOffline = ckbAutoOffline.Active;

            dataSource.UseAzureADAuthentication = ckbOffice365.Active;
            dataSource.AzureInteractiveMode = CurrentAzureInteractiveMode;
            dataSource.ScriptingTenantID = txtPowerShellID.Text;
            dataSource.ScriptingApplicationPassword = txtPowerShellPassword.Password;
            
            privateVaultView.SaveDataSource(dataSource);
        }

        /// <summary>
        /// Runs the URL and vault checks of ValidateDataSource, without the name check, the http
        /// warning or the page switch.
        /// </summary>
        private bool ValidateDataSourceTestConnection()
        {
            if (string.IsNullOrEmpty(cbHost.Entry.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                return false;
            }


            if (!ValidationHelper.IsValidWebUrlWithMessage(cbHost.Entry.Text))
            {
                return false;
            }

            if (!privateVaultView.ValidateDataSource())
            {
                return false;
            }
            return true;
        }

        #endregion
#region Signal Handler

        private void OnAzureInteractiveModeChanged(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Caching mode changes only affect whether the offline-mode prompt is enabled.
        /// </summary>
        private void OnCachingModeChange(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnGeneralTabCheckButtonToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Opens whatever text is in the host entry, without validating it first.
        /// </summary>
        private void OnHostBrowse(object sender, EventArgs args)
        {
            WebBrowserService.OpenBrowser(cbHost.Entry.Text);
        }

        private void OnManageCache(object sender, EventArgs args)
        {
            ActionService.DiagnoseOfflineCache(ConnectionDataSource);
        }

        /// <summary>
        /// The settings are copied into a new data source, so testing never changes the edited one
        /// before Save. The second out value of TestConnection is discarded, and on failure its
        /// message is shown as an error.
        /// </summary>
        private void OnTestConnection(object sender, EventArgs args)
        {
            if (ValidateDataSourceTestConnection())
            {
                var ds = new RDMSConnectionDataSource();
                SaveDataSource(ds);
                
                if (ds.TestConnection(out var message, out _))
                {
                    UIManager.ShowMessage(MsgResources.ConnectionSuccessful);
                }
                else
                {
                    UIManager.ShowErrorMessage(message);
                }
            }
        }

#endregion
    }
}
