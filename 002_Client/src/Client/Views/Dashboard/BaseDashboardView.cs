/*
 * Common base for dashboard panels. Subclasses set the name, the allowed actions and the secondary
 * view, and LoadConnectionViews passes a connection on to that secondary view.
 */
using Client.Enums;
using Client.Views.Controls.Dashboard;
using Daldevel.RemoteDesktopManager.Business;
using System.Collections.Generic;

namespace Client.Views.Dashboard
{
	public class BaseDashboardView : Gtk.Box
	{
		protected BaseDashboardView(nint handle) : base(handle) { }

		public string DashboardName { get; protected set; }
		protected DashboardSecondaryView SecondaryView { get; set; }
		protected List<DashboardActionType> AllowedActions { get; set; }

		public virtual void SetConnectionInfo(Connection connection) { }
		
		public virtual void SetControlState() { }

		public void LoadConnectionViews(Connection connection)
		{
			// The null-conditional call does nothing until a subclass assigns SecondaryView.
			this.SecondaryView?.LoadConnectionViews(connection);
		}
	}
}
