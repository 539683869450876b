/*
 * Builds the dashboard panel for a credential entry, whose actions centre on viewing and copying
 * secrets. It can view the password and OTP and copy the username, password, domain and OTP, plus
 * check in and out, add entry and properties. The layout comes from the builder, and the
 * constructor adds the action list and an overview-and-logs secondary view. The two overrides keep
 * the header and the buttons in step with the connection passed in and the main window's tree
 * source.
 */
using Client.Enums;
using Client.Helpers;
using Client.Views.Controls.Dashboard;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using System.Collections.Generic;
using UI = Gtk.Builder.ObjectAttribute;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Dashboard
{
	public class DashboardCredentialView : BaseDashboardView
	{
		#pragma warning disable CS0649
		[UI] private readonly Gtk.Paned splitView;
		[UI] private readonly Gtk.Viewport actionContainer;
		[UI] private readonly Gtk.Image connectionImage;
		[UI] private readonly Gtk.Label connectionName;
		private readonly DashboardActionList actionList;

		public DashboardCredentialView() : this(BuilderHelper.CreateBuilder()) { }

		private DashboardCredentialView(Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainView"))
		{
			// The [UI] fields are null until Autoconnect binds them, so it must run before
			// Translate and before the widgets are inserted.
			builder.Autoconnect(this);
			this.Translate();

			this.DashboardName = this.GetType().Name;
			this.AllowedActions = new List<DashboardActionType>() {
				DashboardActionType.VIEW_PASSWORD,
				DashboardActionType.VIEW_OTP,
				DashboardActionType.CHECK_IN,
				DashboardActionType.CHECK_OUT,
				DashboardActionType.COPY_USERNAME_PASSWORD,
				DashboardActionType.COPY_USERNAME,
				DashboardActionType.COPY_PASSWORD,
				DashboardActionType.COPY_DOMAIN,
				DashboardActionType.COPY_OTP,
				DashboardActionType.ADD_ENTRY,
				DashboardActionType.PROPERTIES };

			this.actionList = new DashboardActionList(this.AllowedActions);

			this.SecondaryView = new DashboardSecondaryView(new List<DashboardViewsOption>() {
				DashboardViewsOption.OVERVIEW,
				DashboardViewsOption.LOGS });

			this.actionContainer.Add(this.actionList);
			this.splitView.Add2(this.SecondaryView);
			// Without ShowAll, the action list and secondary view added in code would not appear.
			this.ShowAll();
		}

		public override void SetConnectionInfo(Connection connection)
		{
			if (connection == null)
			{
				return;
			}

			this.connectionImage.Pixbuf = connection.LargeImage.ToPixbuf();
			this.connectionName.Text = connection.Name;
		}

		public override void SetControlState()
		{
			// Refreshing after setting Source lets each button reflect the main window's current
			// tree source.
			this.actionList.Source = UIManager.FrmMain.TreeSource;
			this.actionList.RefreshActionButtons();
		}
	}
}
