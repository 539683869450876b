/*
 * Dashboard for a group: a header with the group's image and name, an action panel and a tabbed
 * secondary pane. It offers only open session, close session, add entry and properties.
 * Construction and refresh follow the same order as the other dashboards: build from the Builder,
 * autoconnect the fields, then create the action list and secondary view.
 */
using System.Collections.Generic;
using Client.Enums;
using Client.Helpers;
using Client.Views.Controls.Dashboard;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Dashboard
{
    public class DashboardGroupView : BaseDashboardView
    {
        [UI] private readonly Paned splitView;
        [UI] private readonly Viewport actionContainer;
        [UI] private readonly Image connectionImage;
        [UI] private readonly Label connectionName;

        private readonly DashboardActionList actionList;

        public DashboardGroupView() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect fills the [UI] fields, so it has to run before actionContainer and splitView
        /// are touched below.
        /// </summary>
        private DashboardGroupView(Builder builder) : base(builder.GetRawOwnedObject(nameof(MainView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            DashboardName = GetType().Name;
            AllowedActions = new List<DashboardActionType>
            {
                DashboardActionType.OPEN_SESSION, DashboardActionType.CLOSE_SESSION,
                DashboardActionType.ADD_ENTRY, DashboardActionType.PROPERTIES
            };

            // The action list is created from AllowedActions and cannot be built earlier.
            actionList = new DashboardActionList(AllowedActions);
            SecondaryView = new DashboardSecondaryView(new List<DashboardViewsOption>
            {
                DashboardViewsOption.OVERVIEW, DashboardViewsOption.LOGS
            });
            
            actionContainer.Add(actionList);
            splitView.Add2(SecondaryView);
            ShowAll();
        }

        public override void SetConnectionInfo(Connection connection)
        {
            // On null the header keeps showing the last connection's image and name.
            if (connection == null)
                return;

            connectionImage.Pixbuf = connection.LargeImage.ToPixbuf();
            connectionName.Text = connection.Name;
        }

        public override void SetControlState()
        {
            // The list is re-pointed at the main form's tree source before RefreshActionButtons so
            // each button judges the current selection.
            actionList.Source = UIManager.FrmMain.TreeSource;
            actionList.RefreshActionButtons();
        }
    }
}
