/*
 * Shows a generated HTML report in an embedded web view, with refresh and save buttons. The view
 * has no real connection: a fresh Connection named after the report stands in for the tab. Refresh
 * replays the report with its stored parameters and reloads the page. Save writes the current
 * result's raw HTML to a chosen file. Clicked links are passed to a policy handler, which routes
 * internal URIs to the application's navigator instead of the web view.
 */
using System;
using System.IO;
using Client.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Client.Views.Embedded
{
    public class EmbeddedReportViewerView : BaseEmbeddedView
    {
        private readonly global::Gtk.Button butRefresh;
        private readonly global::Gtk.Button butSave;
        private readonly WebView webView;
        /// <summary>
        /// Replaced on each refresh, so Save always writes the most recently loaded content.
        /// </summary>
        private ReportResult reportResult;

        public EmbeddedReportViewerView(ReportDescriptor report, ReportResult result) : base(new EmbeddedConnectionResult(ConnectionType.BuildIn, new Connection(), OpenConnectionMode.Null))
        {
            // The connection's name gives the tab the report's name.
            Connection.Name = report.Name;
            ReportDescriptor = report;
            reportResult = result;

            var ptr = WebView.NewWebView();
            webView = new WebView(ptr, WebView.webview_get_view(ptr))
            { Vexpand = true };

            webView.OnDecidePolicyHandler +=
                WebViewOnOnDecidePolicyHandler;

            var mainBox = new global::Gtk.Box(global::Gtk.Orientation.Vertical, 5)
            { Expand = true, Hexpand = true, Vexpand = true, BorderWidth = 5 };
            var barBox = new global::Gtk.Box(global::Gtk.Orientation.Vertical, 5) { Orientation = global::Gtk.Orientation.Horizontal, BorderWidth = 5 };
            butRefresh = new global::Gtk.Button() { Image = new global::Gtk.Image(ImageResources.RibbonRefreshSmall), Relief = global::Gtk.ReliefStyle.None, Halign = global::Gtk.Align.Start };
            butSave = new global::Gtk.Button() { Image = new global::Gtk.Image(ImageResources.RibbonSaveSmall), Relief = global::Gtk.ReliefStyle.None, Halign = global::Gtk.Align.Start };


            AddButtonsEvents();

            Add(mainBox);
            barBox.Add(butRefresh);
            barBox.Add(butSave);

            mainBox.Add(barBox);
            mainBox.Add(webView);

            LoadText(reportResult.Content);
        }

        public ReportDescriptor ReportDescriptor { get; }

        //~ Class method
        private void AddButtonsEvents()
        {
            butRefresh.Clicked += (sender, args) =>
            {
                // Reuses the previous result's parameters, so refreshing never asks for input
                // again.
                reportResult = ReportDescriptor.Refresh(reportResult.Parameters);

                LoadText(reportResult.Content);
            };

            butSave.Clicked += (sender, args) =>
            {
                var fileName = StringUtils.ToNotNullOrEmpty(string.Empty, ".html");
                UIManager.ShowSavePanel(FilterConsts.HTML_FILTER, fileName, (filePath) =>
                {
                    // An empty path means the save panel was cancelled. Write failures are shown
                    // to the user instead of being thrown.
                    if (string.IsNullOrEmpty(filePath)) return;

                    try
                    {
                        File.WriteAllText(filePath, reportResult.Content);
                    }
                    catch (Exception ex)
                    {
                        UIManager.ShowErrorMessage(ex.Message);
                    }
                });
            };
        }

        private void LoadText(string text)
        {
            webView.LoadHtml(text);
            webView.ShowAll();
        }

        private bool WebViewOnOnDecidePolicyHandler(IntPtr view, IntPtr decision, WebView.WebKitPolicyDecisionType type)
        {
            // Returning false leaves the decision to WebKit's default handling; only navigation
            // actions with a non-empty URI are examined.
            if (type != WebView.WebKitPolicyDecisionType.NavigationAction)
                return false;

            var uri = webView.GetDecisionUri(decision);
            if (string.IsNullOrEmpty(uri))
                return false;

            var requestedUri = new Uri(uri);

            // Internal URIs go to NavigationInternalManager and loading is stopped, so the report
            // stays on screen; true marks the decision as handled.
            if (!NavigationInternalManager.IsInternal(requestedUri))
                return false;

            NavigationInternalManager.Navigate(requestedUri);

            webView.StopLoading();

            return true;
        }
    }
}
