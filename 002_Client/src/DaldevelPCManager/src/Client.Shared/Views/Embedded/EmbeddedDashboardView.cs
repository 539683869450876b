/*
 * Shows one dashboard for the item currently selected in a connection source, using a GTK Stack as
 * the container. RefreshDashboard classifies the selection and passes the matching dashboard to
 * SwitchToDashboard. SwitchToDashboard adds each dashboard to the stack the first time it is
 * needed and then shows it by name. The dashboard it leaves active is loaded with the selected
 * connection, and SetControlStates forwards to that same dashboard.
 */
using Gdk;
using Gtk;

using Client.Views.Dashboard;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Views.Embedded
{
    public class EmbeddedDashboardView : Stack
    {
        /// <summary>
        /// Every dashboard is built once with this view and reused; only its presence in the stack
        /// is deferred until it is first shown.
        /// </summary>
        private readonly BaseDashboardView rootView = new DashboardRootView();
        private readonly BaseDashboardView connectionView = new DashboardConnectionView();
        private readonly BaseDashboardView contactView = new DashboardContactView();
        private readonly BaseDashboardView credentialView = new DashboardCredentialView();
        private readonly BaseDashboardView dataEntryView = new DashboardDataEntryView();
        private readonly BaseDashboardView documentView = new DashboardDocumentView();
        private readonly BaseDashboardView groupView = new DashboardGroupView();
        private readonly BaseDashboardView unsupportedView = new DashboardUnsupportedConnectionView();
        private BaseDashboardView activeDashboard;

        /// <summary>
        /// The checks run in sequence without else, so when several match, the last one wins. A
        /// root selection suppresses all the type checks. When nothing matches, the previous
        /// dashboard stays active and is reloaded with the new connection.
        /// </summary>
        public void RefreshDashboard(IConnectionSource source)
        {
            Connection connection = source.CurrentConnectionWithGroup;

            // Data entries skip the support check, and a null connection skips it too.
            if (connection != null && connection.ConnectionType != ConnectionType.DataEntry)
            {
                var descriptor = ConnectionTypeManager.GetDescriptor(connection);
                if (!SupportManager.IsSupported(descriptor))
                {
                    // Returning early also skips loading the connection into a dashboard.
                    SwitchToDashboard(unsupportedView);
                    return;
                }
            }

            if (source.IsConnectionRootSelected)
            {
                SwitchToDashboard(rootView);
            }

            // VPN entries are excluded from the session dashboard by IsConnectionSelected.
            if (IsConnectionSelected(connection) && !source.IsConnectionRootSelected)
            {
                SwitchToDashboard(connectionView);
            }

            if (IsContactSelected(connection) && !source.IsConnectionRootSelected)
            {
                SwitchToDashboard(contactView);
            }

            if (IsGroupSelected(connection) && !source.IsConnectionRootSelected)
            {
                SwitchToDashboard(groupView);
            }

            if (IsCredentialSelected(connection) && !source.IsConnectionRootSelected)
            {
                SwitchToDashboard(credentialView);
            }

            if (IsDataEntrySelected(connection) && !source.IsConnectionRootSelected)
            {
                SwitchToDashboard(dataEntryView);
            }

            if (IsDocumentSelected(connection) && !source.IsConnectionRootSelected)
            {
                SwitchToDashboard(documentView);
            }

            // The null-conditional calls cover the first refresh, when no dashboard has been
            // chosen yet.
            activeDashboard?.LoadConnectionViews(connection);
            activeDashboard?.SetConnectionInfo(connection);
        }

        public void SetControlStates()
        {
            activeDashboard?.SetControlState();
        }

        private bool IsDocumentSelected(Connection connection)
        {
            return ConnectionDefinitionManager.IsDocumentType(connection, false);
        }

        private bool IsConnectionSelected(Connection connection)
        {
            return ConnectionDefinitionManager.IsSessionType(connection, false) && !IsVPNSelected(connection);
        }

        private bool IsContactSelected(Connection connection)
        {
            return ConnectionDefinitionManager.IsContactType(connection, false);
        }

        private bool IsCredentialSelected(Connection connection)
        {
            return ConnectionDefinitionManager.IsCredentialType(connection, false);
        }

        private bool IsDataEntrySelected(Connection connection)
        {
            return ConnectionDefinitionManager.IsDataEntryType(connection, false);
        }

        private bool IsGroupSelected(Connection connection)
        {
            return ConnectionDefinitionManager.IsGroupType(connection, false);
        }

        private bool IsVPNSelected(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }
            return connection.ConnectionType == ConnectionType.VPN;
        }

        /// <summary>
        /// Returns at once when the requested dashboard is already active, so repeated refreshes do
        /// not touch the stack.
        /// </summary>
        private void SwitchToDashboard(BaseDashboardView dashboard)
        {
            if (activeDashboard == dashboard)
            {
                return;
            }

            string addedDashboardName = string.Empty;
            // The scan finds whether this dashboard instance was already added; an empty name
            // afterwards means it is new to the stack.
            foreach (var child in Children)
            {
                var dashboardChild = child as BaseDashboardView;
                if (dashboardChild != null)
                {
                    if (dashboardChild == dashboard)
                    {
                        addedDashboardName = dashboard.DashboardName;
                    }
                }
            }

            if (addedDashboardName == string.Empty)
            {
                addedDashboardName = dashboard.DashboardName;
                // The dashboard's own name is its stack key, so SetVisibleChildFull below can find
                // it.
                AddNamed(dashboard, addedDashboardName);
            }
            activeDashboard = dashboard;
            SetVisibleChildFull(addedDashboardName, StackTransitionType.None);
        }
    }
}
