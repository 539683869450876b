/*
 * Dashboard used for a connection type without its own view. It shows only an action panel with
 * open session, close session and properties, and has no secondary pane or connection header.
 */
using System.Collections.Generic;
using Client.Enums;
using Client.Helpers;
using Client.Views.Controls.Dashboard;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Dashboard
{
    public class DashboardUnsupportedConnectionView : BaseDashboardView
    {
        [UI] private readonly Paned splitView;
        [UI] private readonly Viewport actionContainer;

        private readonly DashboardActionList actionList;

        public DashboardUnsupportedConnectionView() : this(BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect fills splitView and actionContainer; actionContainer is used below,
        /// splitView is not.
        /// </summary>
        private DashboardUnsupportedConnectionView(Builder builder) : base(builder.GetRawOwnedObject(nameof(MainView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            DashboardName = GetType().Name;
            AllowedActions = new List<DashboardActionType>
            {
                DashboardActionType.OPEN_SESSION, DashboardActionType.CLOSE_SESSION, DashboardActionType.PROPERTIES
            };

            // Built from AllowedActions, so the list above must be set first.
            actionList = new DashboardActionList(AllowedActions);
            actionContainer.Add(actionList);
        }
    }
}
