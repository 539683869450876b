/*
 * Edits a data source's client version policy for three platforms. Each platform has optional
 * minimal and maximal version checks with custom messages, an installer path and an auto-update
 * switch. The constructor binds the builder widgets, sets three platform heading labels, loads the
 * stored settings into the controls and then decides which inputs are enabled. Toggle signals
 * rerun the enabling logic, and the two Linux current-version buttons copy the running assembly
 * version into the Linux fields. Save checks all six version boxes before writing a modified clone
 * of the settings through DataSourceManager, and it returns false and saves nothing when the check
 * fails.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using UI = Gtk.Builder.ObjectAttribute;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.DataSourceSettings.ApplicationDataSourceSettings
{

	public class VersionManagementDataSourceSettingsView : Gtk.Notebook, ISettingPage
	{
		#pragma warning disable CS0649
		[UI] private readonly Label lblWindows;
		[UI] private readonly Label lblMac;
		[UI] private readonly Label lblLinux;
		[UI] private readonly CheckButton chkCheckMinimalVersion;
		[UI] private readonly CheckButton chkCheckMaximalVersion;
		[UI] private readonly CheckButton chkMinimalMessage;
		[UI] private readonly CheckButton chkMaximalMessage;
		[UI] private readonly CheckButton chkDisableAutoUpdate;
		[UI] private readonly CheckButton chkCheckMinimalVersionMac;
		[UI] private readonly CheckButton chkCheckMaximalVersionMac;
		[UI] private readonly CheckButton chkMinimalMacMessage;
		[UI] private readonly CheckButton chkMaximalMacMessage;
		[UI] private readonly CheckButton chkDisableAutoUpdateMac;
		[UI] private readonly CheckButton chkCheckMinimalVersionLinux;
		[UI] private readonly CheckButton chkCheckMaximalVersionLinux;
		[UI] private readonly CheckButton chkMinimalLinuxMessage;
		[UI] private readonly CheckButton chkMaximalLinuxMessage;
		[UI] private readonly CheckButton chkDisableAutoUpdateLinux;

		/// <summary>
		/// Windows-platform text fields; the Mac and Linux groups below mirror them field for
		/// field.
		/// </summary>
		[UI] private readonly Entry txtMinimalMessage;
		[UI] private readonly Entry txtMaximalMessage;
		[UI] private readonly Entry txtInstallerPath;
		[UI] private readonly Entry txtMinimalVersion;
		[UI] private readonly Entry txtMaximalVersion;

		[UI] private readonly Entry txtMinimalMacMessage;
		[UI] private readonly Entry txtMaximalMacMessage;
		[UI] private readonly Entry txtInstallerPathMac;
		[UI] private readonly Entry txtMinimalVersionMac;
		[UI] private readonly Entry txtMaximalVersionMac;

		[UI] private readonly Entry txtMinimalLinuxMessage;
		[UI] private readonly Entry txtMaximalLinuxMessage;
		[UI] private readonly Entry txtInstallerPathLinux;
		[UI] private readonly Entry txtMinimalVersionLinux;
		[UI] private readonly Entry txtMaximalVersionLinux;

		/// <summary>
		/// Buttons that copy the running assembly version into the Linux minimal and maximal
		/// version boxes.
		/// </summary>
		[UI] private readonly Button butMinimalCurrentLinux;
		[UI] private readonly Button butMaximalCurrentLinux;

		#pragma warning restore CS0649

		private readonly BaseConnectionDataSource dataSource;

		public VersionManagementDataSourceSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder()) { }

		private VersionManagementDataSourceSettingsView(BaseConnectionDataSource dataSource, Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			builder.Autoconnect(this);
			this.Translate();

			this.dataSource = dataSource;

			// Each heading joins a platform label and a product label from UIResources with " - "
			// between them.
			lblWindows.Text = $"{UIResources.lblWindows} - {UIResources.lblRemoteDesktopManager}";
			lblMac.Text = $"{UIResources.lblRDMMac} - {UIResources.lblRemoteDesktopManager}";
			lblLinux.Text = $"{UIResources.lblRDMLinux} - {UIResources.lblRemoteDesktopManager}";

			// LoadSettings must run before SetControlStates, because the enabled states are
			// derived from the checkbox values it loads.
			this.LoadSettings();
			this.SetControlStates();
		}

		public bool Save()
		{
			var s = dataSource.GetDataSourceSettings().Clone();

			// A validation failure returns false before any field is copied, so nothing is saved
			// and the error dialog from ValidateControls is the only effect.
			if (s == null || !this.ValidateControls())
				return false;

			s.CheckMinimalVersion = chkCheckMinimalVersion.Active;
			s.CheckMaximalVersion = chkCheckMaximalVersion.Active;
			// An unchecked message box stores an empty string even if text was typed. For example,
			// unchecked with "Please upgrade" typed saves "", and LoadSettings then shows the box
			// unchecked and empty because it derives the checkbox from a non-empty message.
			s.MinimalVersionMessage = chkMinimalMessage.Active ? txtMinimalMessage.Text : string.Empty;
			s.MaximalVersionMessage = chkMaximalMessage.Active ? txtMaximalMessage.Text : string.Empty;
			s.DisableAutoUpdate = chkDisableAutoUpdate.Active;

			// Installer path and version strings are saved as typed, even when the matching check
			// is off and the box is disabled.
			s.RDMInstallerPath = txtInstallerPath.Text;
			s.RDMMinimalVersion = txtMinimalVersion.Text;
			s.RDMMaximalVersion = txtMaximalVersion.Text;

			s.CheckMinimalVersionMac = chkCheckMinimalVersionMac.Active;
			s.CheckMaximalVersionMac = chkCheckMaximalVersionMac.Active;
			s.MinimalMacVersionMessage = chkMinimalMacMessage.Active ? txtMinimalMacMessage.Text : string.Empty;
			s.MaximalMacVersionMessage = chkMaximalMacMessage.Active ? txtMaximalMacMessage.Text : string.Empty;
			s.DisableAutoUpdateMac = chkDisableAutoUpdateMac.Active;

			s.RDMInstallerPathMac = txtInstallerPathMac.Text;
			s.RDMMinimalVersionMac = txtMinimalVersionMac.Text;
			s.RDMMaximalVersionMac = txtMaximalVersionMac.Text;

			s.CheckMinimalVersionLinux = chkCheckMinimalVersionLinux.Active;
			s.CheckMaximalVersionLinux = chkCheckMaximalVersionLinux.Active;
			s.MinimalLinuxVersionMessage = chkMinimalLinuxMessage.Active ? txtMinimalLinuxMessage.Text : string.Empty;
			s.MaximalLinuxVersionMessage = chkMaximalLinuxMessage.Active ? txtMaximalLinuxMessage.Text : string.Empty;
			s.DisableAutoUpdateLinux = chkDisableAutoUpdateLinux.Active;

			s.RDMInstallerPathLinux = txtInstallerPathLinux.Text;
			s.RDMMinimalVersionLinux = txtMinimalVersionLinux.Text;
			s.RDMMaximalVersionLinux = txtMaximalVersionLinux.Text;

			DataSourceManager.SaveDataSourceSettings(this.dataSource, s);

			return true;
		}

		/// <summary>
		/// Reads the stored settings directly, without a clone, and copies each value into its
		/// widget. The message checkboxes have no stored flag of their own.
		/// </summary>
		private void LoadSettings()
		{
			var s = dataSource.GetDataSourceSettings();

			chkCheckMinimalVersion.Active = s.CheckMinimalVersion;
			chkCheckMaximalVersion.Active = s.CheckMaximalVersion;

			// A message checkbox is on exactly when a message is stored; for example, null or ""
			// gives unchecked.
			chkMinimalMessage.Active = !string.IsNullOrEmpty(s.MinimalVersionMessage);
			chkMaximalMessage.Active = !string.IsNullOrEmpty(s.MaximalVersionMessage);

			txtMinimalMessage.Text = s.MinimalVersionMessage;
			txtMaximalMessage.Text = s.MaximalVersionMessage;
			txtInstallerPath.Text = s.RDMInstallerPath;
			txtMinimalVersion.Text = s.RDMMinimalVersion;
			txtMaximalVersion.Text = s.RDMMaximalVersion;
			chkDisableAutoUpdate.Active = s.DisableAutoUpdate;

			chkCheckMinimalVersionMac.Active = s.CheckMinimalVersionMac;
			chkCheckMaximalVersionMac.Active = s.CheckMaximalVersionMac;

			chkMinimalMacMessage.Active = !string.IsNullOrEmpty(s.MinimalMacVersionMessage);
			chkMaximalMacMessage.Active = !string.IsNullOrEmpty(s.MaximalMacVersionMessage);

			txtMinimalMacMessage.Text = s.MinimalMacVersionMessage;
			txtMaximalMacMessage.Text = s.MaximalMacVersionMessage;
			txtInstallerPathMac.Text = s.RDMInstallerPathMac;
			txtMinimalVersionMac.Text = s.RDMMinimalVersionMac;
			txtMaximalVersionMac.Text = s.RDMMaximalVersionMac;
			chkDisableAutoUpdateMac.Active = s.DisableAutoUpdateMac;

			chkCheckMinimalVersionLinux.Active = s.CheckMinimalVersionLinux;
			chkCheckMaximalVersionLinux.Active = s.CheckMaximalVersionLinux;

			chkMinimalLinuxMessage.Active = !string.IsNullOrEmpty(s.MinimalLinuxVersionMessage);
			chkMaximalLinuxMessage.Active = !string.IsNullOrEmpty(s.MaximalLinuxVersionMessage);

			txtMinimalLinuxMessage.Text = s.MinimalLinuxVersionMessage;
			txtMaximalLinuxMessage.Text = s.MaximalLinuxVersionMessage;
			txtInstallerPathLinux.Text = s.RDMInstallerPathLinux;
			txtMinimalVersionLinux.Text = s.RDMMinimalVersionLinux;
			txtMaximalVersionLinux.Text = s.RDMMaximalVersionLinux;

			chkDisableAutoUpdateLinux.Active = s.DisableAutoUpdateLinux;
		}

		/// <summary>
		/// Enables each version and message box only while its checkbox is active. It shows the
		/// Linux current-version buttons only when ApplicationManager.IsRemoteDesktopManager is
		/// true, and enables each one only while its Linux check is on.
		/// </summary>
		private void SetControlStates()
		{
			this.butMaximalCurrentLinux.Visible = this.butMinimalCurrentLinux.Visible = ApplicationManager.IsRemoteDesktopManager;
			this.butMinimalCurrentLinux.Sensitive = this.chkCheckMinimalVersionLinux.Active;
			this.butMaximalCurrentLinux.Sensitive = this.chkCheckMaximalVersionLinux.Active;

			this.txtMinimalVersion.Sensitive = this.chkCheckMinimalVersion.Active;
			this.txtMaximalVersion.Sensitive = this.chkCheckMaximalVersion.Active;

			this.txtMinimalMessage.Sensitive = this.chkMinimalMessage.Active;
			this.txtMaximalMessage.Sensitive = this.chkMaximalMessage.Active;
			this.txtMaximalMacMessage.Sensitive = this.chkMaximalMacMessage.Active;
			this.txtMinimalMacMessage.Sensitive = this.chkMinimalMacMessage.Active;

			this.txtMinimalVersionMac.Sensitive = this.chkCheckMinimalVersionMac.Active;
			this.txtMaximalVersionMac.Sensitive = this.chkCheckMaximalVersionMac.Active;

			this.txtMaximalLinuxMessage.Sensitive = this.chkMaximalLinuxMessage.Active;
			this.txtMinimalLinuxMessage.Sensitive = this.chkMinimalLinuxMessage.Active;

			this.txtMinimalVersionLinux.Sensitive = this.chkCheckMinimalVersionLinux.Active;
			this.txtMaximalVersionLinux.Sensitive = this.chkCheckMaximalVersionLinux.Active;
		}

		/// <summary>
		/// Checks all six version boxes with short-circuit evaluation, so the first bad value ends
		/// the check. Any failure shows a single generic error message.
		/// </summary>
		private bool ValidateControls()
		{
			if (this.ValidateVersion(this.txtMinimalVersion.Text) &&
				this.ValidateVersion(this.txtMaximalVersion.Text) &&
				this.ValidateVersion(this.txtMinimalVersionMac.Text) &&
				this.ValidateVersion(this.txtMaximalVersionMac.Text) &&
				this.ValidateVersion(this.txtMinimalVersionLinux.Text) &&
				this.ValidateVersion(this.txtMaximalVersionLinux.Text))
			{
				return true;
			}

			UIManager.ShowErrorMessage(MsgResources.PleaseEnterAValidVersion);
			return false;
		}

		/// <summary>
		/// Accepts a null or empty string, or any text System.Version can parse. "12.4.1" passes,
		/// while "12" (a single component) and "abc" make the constructor throw, so the method
		/// returns false.
		/// </summary>
		private bool ValidateVersion(string versionString)
		{
			try
			{
				if (!string.IsNullOrEmpty(versionString))
				{
					var v = new Version(versionString);
					return v.Major >= 0;
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Nothing in this class subscribes this handler, so it runs through the signal handlers
		/// that builder.Autoconnect connects. The Windows and Mac boxes have no such buttons here.
		/// </summary>
		private void OnCurrent(object sender, EventArgs args)
		{
			if (sender == this.butMinimalCurrentLinux)
			{
				// The value replaces whatever version was typed and is not checked until Save.
				this.txtMinimalVersionLinux.Text = SystemService.AssemblyVersion;
			}

			if (sender == this.butMaximalCurrentLinux)
			{
				this.txtMaximalVersionLinux.Text = SystemService.AssemblyVersion;
			}
		}

		/// <summary>
		/// Recomputes every enabled and visible state at once, whichever control raised the toggle.
		/// </summary>
		private void OnToggle(object sender, EventArgs args)
		{
			this.SetControlStates();
		}
	}
}
