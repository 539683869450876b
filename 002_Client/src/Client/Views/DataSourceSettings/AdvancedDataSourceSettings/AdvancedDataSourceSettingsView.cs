/*
 * Settings page that shows a data source's database ID and, for database-type sources only, an
 * option to propagate rights by role. The constructor binds the builder widgets, sets a warning
 * icon and loads the current values. Save edits a clone of the stored settings and passes it to
 * DataSourceManager.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.DataSourceSettings.AdvancedDataSourceSettings
{
	public class AdvancedDataSourceSettingsView : Gtk.Frame, ISettingPage
	{
		#pragma warning disable CS0649
		[UI] private readonly Image imgWarning;
		[UI] private readonly Frame frameInformation;
		[UI] private readonly Frame frameSecurity;
		[UI] private readonly Entry txtDatabaseID;
		[UI] private readonly CheckButton chkAllowRightsPropagationByRole;
		#pragma warning restore CS0649
		private readonly Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource;

		public AdvancedDataSourceSettingsView(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder()) { }

		private AdvancedDataSourceSettingsView(Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			builder.Autoconnect(this);
			this.Translate();

			this.dataSource = dataSource;

			this.imgWarning.Pixbuf = ImageResources.WarningSmall;

			this.LoadSettings();
		}

		public bool Save()
		{
			var s = dataSource.GetDataSourceSettings();

			s = s.Clone();
			// A hidden security frame forces the flag to false whatever the checkbox says, so a
			// non-database source always saves false.
			s.AllowRightsPropagationByRole = this.frameSecurity.Visible && this.chkAllowRightsPropagationByRole.Active;

			DataSourceManager.SaveDataSourceSettings(this.dataSource, s);

			// This page does no validation, so Save always reports success.
			return true;
		}

		private void LoadSettings()
		{
			var s = dataSource.GetDataSourceSettings();

			// The database ID is only displayed here, and Save never writes it back.
			this.txtDatabaseID.Text = s.DBID;
			this.chkAllowRightsPropagationByRole.Active = s.AllowRightsPropagationByRole;
			this.frameSecurity.Visible = dataSource != null && dataSource.DataSourceType == DataSourceType.Database;
			// Frame visibility drives the layout: when the security frame is hidden, the
			// information frame expands vertically to fill the space.
			this.frameInformation.Vexpand = !this.frameSecurity.Visible;
		}
	}
}
