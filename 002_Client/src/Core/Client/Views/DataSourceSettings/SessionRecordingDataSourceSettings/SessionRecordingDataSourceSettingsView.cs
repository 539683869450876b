/*
 * Edits a data source's session-recording settings: the recording server's enabled flag, name,
 * port, authentication token and storage path, plus the SSH session recording type. LoadSettings
 * copies the stored values into the builder widgets. Save writes them into a clone of the settings
 * and passes the clone to DataSourceManager. SetControlStates decides which parts are visible and
 * runs again whenever the enable checkbox changes.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presenter;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.DataSourceSettings.SessionRecordingDataSourceSettings
{
    public class SessionRecordingDataSourceSettingsView : Frame, ISettingPage
    {
        /// <summary>
        /// Model column that CurrentSSHSessionRecordingType casts back to SessionRecordingType.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;
        [UI] private readonly Frame frameRecordingServer = null;
        [UI] private readonly Frame frameRecordingSettings = null;
        [UI] private readonly Grid gridRecordingServerData = null;
        [UI] private readonly CheckButton chkRecordingServerEnabled = null;
        [UI] private readonly Entry txtRecordingServerName = null;
        [UI] private readonly Entry txtRecordingServerAuthenticationToken = null;
        [UI] private readonly Entry txtRecordingStoragePath = null;
        [UI] private readonly SpinButton sbRecordingServerPort = null;
        [UI] private readonly ComboBox cbSSHSessionRecordingType = null;

        private readonly BaseConnectionDataSource dataSource;

        public SessionRecordingDataSourceSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private SessionRecordingDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.dataSource = dataSource;

            LoadSettings();
        }

        /// <summary>
        /// True for any data source that is not an RDMSConnectionDataSource, and for that type only
        /// when it reports SupportRemoteTRPRecording.
        /// </summary>
        private bool SupportSSHRecordingTypes => !(dataSource is RDMSConnectionDataSource)|| dataSource.SupportRemoteTRPRecording ;

        private SessionRecordingType CurrentSSHSessionRecordingType
        {
            get
            {
                // Gives None when no row of the combo is active.
                return cbSSHSessionRecordingType.GetActiveIter(out TreeIter iter) ? (SessionRecordingType)cbSSHSessionRecordingType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : SessionRecordingType.None;
            }
        }

        public bool Save()
        {
            // Edits a clone and always returns true. When SSH recording types are unsupported, the
            // clone keeps the SSH type already stored, because the combo was never filled.
            Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings = dataSource.GetDataSourceSettings().Clone();

            dataSourceSettings.RecordingServerAuthenticationToken = txtRecordingServerAuthenticationToken.Text;
            dataSourceSettings.RecordingServerCommunicationPort = sbRecordingServerPort.ValueAsInt;
            dataSourceSettings.RecordingServerEnabled = chkRecordingServerEnabled.Active;
            dataSourceSettings.RecordingServerName = txtRecordingServerName.Text;
            dataSourceSettings.RecordingStoragePath = txtRecordingStoragePath.Text;
            if (SupportSSHRecordingTypes)
            {
                dataSourceSettings.SSHSessionRecordingType = CurrentSSHSessionRecordingType;
            }

            DataSourceManager.SaveDataSourceSettings(dataSource, dataSourceSettings);
            return true;
        }

        private void LoadSettings()
        {
            Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings = dataSource.GetDataSourceSettings();

            txtRecordingServerAuthenticationToken.Text = dataSourceSettings.RecordingServerAuthenticationToken;
            // The stored integer port goes into the spin button's double Value and comes back
            // through ValueAsInt on Save.
            sbRecordingServerPort.Value = dataSourceSettings.RecordingServerCommunicationPort;
            chkRecordingServerEnabled.Active = dataSourceSettings.RecordingServerEnabled;
            txtRecordingServerName.Text = dataSourceSettings.RecordingServerName;
            txtRecordingStoragePath.Text = dataSourceSettings.RecordingStoragePath;

            // Filled only when supported, matching the hidden settings frame in SetControlStates.
            if(SupportSSHRecordingTypes)
            cbSSHSessionRecordingType.PopulateLocalized<SessionRecordingType>(value => value == dataSourceSettings.SSHSessionRecordingType, new[] { default(SessionRecordingType) }, null);

            SetControlStates();
        }

        private void SetControlStates()
        {
            // A null data source hides the server frame. The server fields inside it follow the
            // checkbox, so unchecking hides them without clearing their values, and Save still
            // writes those values.
            frameRecordingServer.Visible = dataSource?.SupportRecordingServer ?? false;
            gridRecordingServerData.Visible = chkRecordingServerEnabled.Active;
            frameRecordingSettings.Visible = SupportSSHRecordingTypes;
        }

        /// <summary>
        /// Reapplies SetControlStates so the visibility of the server fields tracks the checkbox.
        /// </summary>
        private void OnRecordingServerEnabled(object sender, System.EventArgs args)
        {
            SetControlStates();
        }
    }
}
