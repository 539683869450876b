/*
 * Builds the tabbed lower pane of a dashboard from a requested set of views. Of all the known view
 * options, only the overview kinds, served by one embedded WebView, and the logs view, served by a
 * Box, create tabs. Tabs follow a fixed master order. LoadConnectionViews fills each tab for the
 * current connection. The WebView's navigation hook sends internal links to
 * NavigationInternalManager and refreshes the dashboard. The root overview loads in two steps: a
 * quick page at once, then a fuller one built on a worker thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Controls;
using Client.Enums;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Dashboard
{
    public class DashboardSecondaryView : Box
    {
        [UI] private readonly Notebook notebookViews;

        private readonly Box boxLogs = new Box(Orientation.Vertical, 0);
        
        private readonly WebView webView;

        /// <summary>
        /// Master tab order. Passing { LOGS, OVERVIEW } still yields Overview before Logs, because
        /// OVERVIEW precedes LOGS in this list.
        /// </summary>
        private readonly List<DashboardViewsOption> orderedDashboardViews = new List<DashboardViewsOption>
        {
            DashboardViewsOption.ENTRIES, DashboardViewsOption.PASSWORD_LIST, DashboardViewsOption.OVERVIEW, DashboardViewsOption.ROOT_OVERVIEW,
            DashboardViewsOption.DOCUMENTATION, DashboardViewsOption.ATTACHMENTS, DashboardViewsOption.REFERENCED_BY,
            DashboardViewsOption.MACRO_SCRIPT_TOOLS, DashboardViewsOption.MANAGEMENT_TOOLS, DashboardViewsOption.ASSET,
            DashboardViewsOption.LOGS, DashboardViewsOption.RECORDINGS, DashboardViewsOption.PERMISSIONS
        };
        
        private readonly List<DashboardViewsOption> dashboardViews;

        public DashboardSecondaryView(List<DashboardViewsOption> dashboardViews) : this(dashboardViews, BuilderHelper.CreateBuilder())
        {
        }

        private DashboardSecondaryView(List<DashboardViewsOption> dashboardViews, Builder builder) : base(builder.GetRawOwnedObject(nameof(MainView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            this.dashboardViews = dashboardViews;

            // The native WebKit view is created first and its handle passed to the wrapper, which
            // is set to expand and fill its tab.
            var webKitView = WebView.NewWebView();
            webView = new WebView(webKitView, WebView.webview_get_view(webKitView)) { Expand = true };
            webView.OnDecidePolicyHandler += WebViewOnOnDecidePolicyHandler;

            foreach (var option in orderedDashboardViews)
            {
                if (!dashboardViews.Contains(option))
                    continue;

                // Options other than the overview kinds and LOGS are skipped here and produce no
                // tab.
                switch (option)
                {
                    case DashboardViewsOption.OVERVIEW:
                    case DashboardViewsOption.ROOT_OVERVIEW:
                        notebookViews.AppendPage(webView, new Label(UIResources.gbOverview));
                        break;
                    case DashboardViewsOption.LOGS:
                        notebookViews.AppendPage(boxLogs, new Label(UIResources.gbLogs));
                        break;
                }
            }
        }

        private bool HasLogAccess(Connection connection)
        {
            // A null connection or one from an external repository gets no log access; the ?? true
            // makes the null case take this branch.
            if (connection?.IsExternalRepository ?? true)
                return false;

            // Needs all three: a data source whose log is supported, the data-source log right,
            // and a connection that is not a shortcut.
            var hasAccess = ConnectionManager.DataSource.Log.IsSupported &&
                            SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.AllowAccessToLog) && !IsShortcutType(connection);
            
            // On a hub, a result that is already true is replaced by the per-connection log right.
            if (hasAccess && DataSourceManager.IsHub)
                hasAccess = SecurityRoleManager.HasAccess(connection, SecurityRoleRight.AllowAccessToConnectionLog);
            
            // Private connections additionally need the IncludePrivateVaultLogs setting;
            // non-private ones pass on hasAccess alone.
            return hasAccess && (!connection.IsPrivate || (connection.IsPrivate && ConnectionManager.DataSourceSettings.IncludePrivateVaultLogs));
        }

        /// <summary>
        /// Returns true only when it handled the navigation itself. That happens only for
        /// navigation actions with a non-empty URI that NavigationInternalManager treats as
        /// internal. Every other decision returns false.
        /// </summary>
        private bool WebViewOnOnDecidePolicyHandler(IntPtr view, IntPtr decision, WebView.WebKitPolicyDecisionType type)
        {
            if (type != WebView.WebKitPolicyDecisionType.NAVIGATION_ACTION) 
                return false;
            
            var uri = webView.GetDecisionUri(decision);

            if (string.IsNullOrEmpty(uri))
                return false;
            
            var uriObject = new Uri(uri);
            
            if (!NavigationInternalManager.IsInternal(uriObject)) 
                return false;
            
            NavigationInternalManager.Navigate(uriObject);
            // The null-conditional skips the refresh when no main form exists.
            UIManager.FrmMain?.RefreshDashboard();
            
            return true;
        }
        
        /// <summary>
        /// The overview runs even for a null connection, where it shows a blank page. Logs load
        /// only for a non-null connection.
        /// </summary>
        public void LoadConnectionViews(Connection connection)
        {
            if (dashboardViews.Contains(DashboardViewsOption.OVERVIEW))
                LoadConnectionOverview(connection);
            
            if (dashboardViews.Contains(DashboardViewsOption.ROOT_OVERVIEW))
                LoadRootOverview(); 
            
            if(connection != null && dashboardViews.Contains(DashboardViewsOption.LOGS))
                LoadConnectionLogs(connection);
        }

        private void LoadConnectionLogs(Connection connection)
        {
            // Old log widgets are cleared first so repeated loads replace the list instead of
            // stacking it.
            boxLogs.ClearWidgets();

            boxLogs.PackStart(new ConnectionLogListView(connection), true, true, 0);
            // The log list is always built; access only decides whether the box is shown.
            boxLogs.Visible = HasLogAccess(connection);
        }
        
        private void LoadConnectionOverview(Connection connection)
        {
            if (connection == null)
            {
                webView.Open("about:blank");
                return;
            }

            // Expanded is the default; the classic-overview option switches to Full.
            var mode = HtmlExportMode.Expanded;
            
            if (OptionManager.Options.UseClassicDashboardOverview)
                mode = HtmlExportMode.Full;

            var appearance = HtmlExportAppearance.Normal;
            
            // Dark and Graphite themes both map to the dark HTML appearance; every other theme
            // renders normally.
            if(OptionManager.Options.LinuxTheme == LinuxUITheme.Dark || OptionManager.Options.LinuxTheme == LinuxUITheme.Graphite)
                appearance = HtmlExportAppearance.Dark;
            
            var options = new HtmlExportParameters
            {
                Mode = mode,
                ShowState = true,
                Appearance = appearance
            };

            try
            {
                var content = HtmlExportManager.Export(new List<Connection> { connection }, connection.NameExpanded, options);
                
                connection.Clone(false, true);
                // AllowPasswordVariable is set to false before the variable replacement below runs
                // on the content.
                connection.AllowPasswordVariable = false;

                // Variables are left unreplaced only for a data entry that has a SecureNote type
                // and whose note is Markdown. An entry meeting just two of those three conditions
                // still gets replacement.
                if (connection.ConnectionType != ConnectionType.DataEntry
                    || connection.DataEntry.ConnectionTypes.All(info =>
                        info.DataEntryConnectionType != DataEntryConnectionType.SecureNote)
                    || connection.DataEntry.SecureNoteType != SecureNoteType.Markdown)
                {
                    content = VariableManager.ReplaceVariables(content, connection);
                }
                
                webView.LoadHtml(content);
            }
            catch (Exception exception)
            {
                // Any export or replacement failure is logged without a dialog, and the overview
                // falls back to a blank page.
                LogManager.LogSilentError(exception);
                webView.Open("about:blank");
            }
        }

        private void LoadRootOverview()
        {
            // A quick HTML page is shown at once, then the full version is built off the UI
            // thread.
            var overView = RootDashboardOverviewManager.GenerateHtml(false, false);
            webView.LoadHtml(overView);
            
            ThreadManager.Execute(LoadRootDashboardOverviewAsync);
        }

        private void LoadRootDashboardOverviewAsync()
        {
            // The full root overview is only built for data sources that support PAM approval and
            // are logged in; otherwise the quick page stays.
            if (DataSourceManager.DataSource.SupportPAMApproval && DataSourceManager.DataSource.IsLogged)
            {
                using (DebugStopwatchManager.Create("RootDashboardOverviewManager.LoadRootDashboardOverViewAsync - Full Load", true, ProfilerLevel.Profiling))
                {
                    var html = RootDashboardOverviewManager.GenerateHtml(true, false);

                    // Loading goes back through ThreadManager.Invoke, so the widget is not touched
                    // from the worker thread.
                    ThreadManager.Invoke(() => { webView.LoadHtml(html); });
                }
            }
        }

        private bool IsShortcutType(Connection connectionToCheck)
        {
            return connectionToCheck != null && connectionToCheck.ConnectionType == ConnectionType.Shortcut;
        }

    }
}
