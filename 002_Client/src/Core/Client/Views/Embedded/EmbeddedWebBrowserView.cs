/*
 * Shows a web connection inside an embedded tab, using a WebView with a toolbar above it and a
 * search bar below. Setup computes the start URL, adding basic-authentication credentials when the
 * connection asks for them, and Connect opens that URL. Each finished page load may trigger login
 * auto-fill, either at once or after a delay timer. It also restarts the automatic refresh
 * countdown and updates the toolbar. Up to three System.Timers timers are created from the
 * connection's settings. Their ticks hand work to ThreadManager.Invoke, and Close unhooks and
 * disposes each timer that exists.
 */
using System;
using System.Timers;
using Client.Controls;
using Client.Controls.TabControl;
using Client.Interfaces;
using Client.Views.Controls.WebBrowser;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.OpenConnection.Parameters;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Shared.OpenConnection.Parameters;

namespace Client.Views.Embedded
{
    public class EmbeddedWebBrowserView : BaseEmbeddedView, IWebBrowserToolbarController
    {
        /// <summary>
        /// WebKit load-event values. Only started and finished are handled; other events are
        /// ignored.
        /// </summary>
        private const int LOAD_EVENT_STARTED = 0;
        private const int LOAD_EVENT_FINISHED = 3;

        private readonly Timer autoRefreshTimer;
        private readonly Timer delayedRefreshTimer;
        private readonly Timer autoFillTimer;
        private readonly IWebConnection webConnection;
        private readonly WebView webView;
        private readonly WebBrowserSearchBar searchBar;
        private readonly WebBrowserToolbar toolbar;
        /// <summary>
        /// Set once FillAutoLogin reports a form submission. The date drives IsNotSubmittedExpired.
        /// </summary>
        private bool alreadySubmitted;
        private DateTime? submittedDate;
        private string url;

        public EmbeddedWebBrowserView(EmbeddedConnectionResult result) : base(result)
        {
            webConnection = Connection.AsWebConnection();
            IntPtr newWebView = WebView.NewWebView();
            webView = new WebView(newWebView, WebView.webview_get_view(newWebView))
            {
                Visible = true,
                Vexpand = true,
                Hexpand = true
            };

            // Page load progress reaches LoadChangedHandler, which drives auto-fill, refresh
            // resets and toolbar state.
            webView.OnLoadChanged += LoadChangedHandler;

            webView.AcceptCookies();

            if (webConnection.AutomaticRefresh)
            {
                // AutomaticRefreshTime is in minutes and is converted to milliseconds: 5 gives
                // 300000.
                autoRefreshTimer = new Timer((webConnection.AutomaticRefreshTime * 60 * 1000));
                autoRefreshTimer.Elapsed += AutoRefreshTimer_Tick;

                autoRefreshTimer.Start();
            }

            if (webConnection.DelayedRefreshTime > 0)
            {
                // DelayedRefreshTime is in seconds: 10 gives 10000 ms. The tick stops the timer,
                // so this refresh happens only once.
                delayedRefreshTimer = new Timer(webConnection.DelayedRefreshTime*1000);
                delayedRefreshTimer.Elapsed += DelayedRefreshTimer_Tick;

                delayedRefreshTimer.Start();
            }

            if (webConnection.EnableAutoFillDelay)
            {
                // Created without an interval. LoadChangedHandler sets the interval from
                // AutoFillDelay before each start.
                autoFillTimer = new Timer();
                autoFillTimer.Elapsed += AutoFillTimer_Tick;
            }

            var box = new Gtk.Box(Gtk.Orientation.Vertical, 0)
            {
                Visible = true
            };

            toolbar = new WebBrowserToolbar()
            {
                Controller = this,
                Visible = webConnection.ShowToolbar,
                CurrentConnection = Connection,
                Favicon = webConnection.ShowFavicon ? Connection.SmallImage : null,
            };

            searchBar = new WebBrowserSearchBar(webView);

            box.Add(toolbar);
            box.Add(webView);
            box.Add(searchBar);

            Add(box);
            ShowAll();

            KeyPressEvent += OnButtonPress;
        }

        public bool CanFind => true;

        public bool CanGoBack => webView?.CanGoBack() ?? false;

        public bool CanGoForward => webView?.CanGoForward() ?? false;

        public bool SupportAutoFillLogin => webConnection?.CanAutoFill ?? false;

        public bool SupportTypingMacro => !string.IsNullOrEmpty(Connection?.Events.AfterConnectionTypingMacro);

        /// <summary>
        /// True when nothing has been submitted yet or the submission was under 60 seconds ago. At
        /// 30 s after a submit it is true; at 90 s it is false, and finished loads then stop
        /// auto-filling.
        /// </summary>
        private bool IsNotSubmittedExpired => !submittedDate.HasValue || ((DateTime.Now - submittedDate.Value).TotalSeconds < 60d);

        public override bool Setup(Connection connection, OpenConnectionMode mode)
        {
            url = webConnection.WebBrowserUrl;

            // Credentials go into the URL only when a user name and a password are both set and
            // the mode is BasicAuth. Otherwise the stored URL is used unchanged.
            if (webConnection != null
                && !string.IsNullOrEmpty(webConnection.WebBrowserUserName)
                && !string.IsNullOrEmpty(webConnection.WebBrowserPassword)
                && webConnection.AuthenticationMode == (Daldevel.RemoteDesktopManager.WebBrowserAuthenticationMode.BasicAuth))
            {
                url = WebBrowserService.InsertBasicAuthentication(url, webConnection.WebBrowserUserName, webConnection.WebBrowserDomain, webConnection.WebBrowserPassword, webConnection.UrlEncodeBasicAuthentication);
            }

            toolbar.Url = url;
            return true;
        }

        public override bool Connect()
        {
            webView.Open(url);

            return true;
        }

        protected override bool OnConnectCompleted()
        {
            toolbar.Show();

            return base.OnConnectCompleted();
        }

        public override void Close()
        {
            base.Close();

            webView.CloseWebView();
            webView.Dispose();

            // Each timer is null-checked because it exists only when its setting was enabled in
            // the constructor.
            if (autoFillTimer != null)
            {
                autoFillTimer.Elapsed -= AutoFillTimer_Tick;
                autoFillTimer.Dispose();
            }

            if (autoRefreshTimer != null)
            {
                autoRefreshTimer.Elapsed -= AutoRefreshTimer_Tick;
                autoRefreshTimer.Dispose();
            }

            if (delayedRefreshTimer != null)
            {
                delayedRefreshTimer.Elapsed -= DelayedRefreshTimer_Tick;
                delayedRefreshTimer.Dispose();
            }
        }

        /// <summary>
        /// System.Timers raise Elapsed on a thread-pool thread, so the reload goes through
        /// ThreadManager.Invoke instead of calling the web view here.
        /// </summary>
        private void AutoRefreshTimer_Tick(object sender, EventArgs args)
        {
            ThreadManager.Invoke(RefreshPage);
        }

        private void DelayedRefreshTimer_Tick(object sender, EventArgs args)
        {
            delayedRefreshTimer.Stop();
            ThreadManager.Invoke(RefreshPage);
        }

        private void AutoFillTimer_Tick(object sender, EventArgs args)
        {
            try
            {
                // Stopping first makes the fill run once per start. alreadySubmitted is passed
                // along to WebBrowserManager.
                autoFillTimer.Stop();

                ThreadManager.Invoke(() =>
                {
                    FillAutoLogin(alreadySubmitted, out _);
                });
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
        }

        private bool LoadChangedHandler(WebView.LoadChangedStruct evnt)
        {
            // On a finished load, auto-fill runs only when it is enabled and the submit window is
            // still open. The refresh countdown restarts so it is measured from the last completed
            // load, and the toolbar gets the current URI and stops its progress indicator.
            if (evnt.evntType == LOAD_EVENT_FINISHED)
            {
                if (webConnection != null)
                {
                    if (webConnection.AutoFillLogin && IsNotSubmittedExpired)
                    {
                        if (webConnection.EnableAutoFillDelay)
                        {
                            autoFillTimer.Interval = webConnection.AutoFillDelay;
                            autoFillTimer.Start();
                        }
                        else
                        {
                            FillAutoLogin(alreadySubmitted, out _);
                        }
                    }
                }

                ResetAutoRefreshTimer();
                toolbar.StopProgressRoller();
                toolbar.Url = webView.GetUri();
                toolbar.SetControlStates();
            }

            if (evnt.evntType == LOAD_EVENT_STARTED)
            {
                toolbar.StartProgressRoller();
            }

            return true;
        }

        private void ResetAutoRefreshTimer()
        {
            // autoRefreshTimer is null when automatic refresh is off, so this guard is required.
            // Stop followed by Start restarts the full interval.
            if (!webConnection.AutomaticRefresh)
                return;

            autoRefreshTimer.Stop();
            autoRefreshTimer.Start();
        }

        public void ExecuteTypingMacro()
        {
            if (Connection == null || !SupportTypingMacro)
            {
                return;
            }

            EventManager.ExecuteTypingMacro(Connection);
        }

        public void FillAutoLogin(bool alreadySubmitedValue,out bool submited)
        { 
            WebBrowserManager.FillAutoLogin(webView,webConnection, Connection, alreadySubmitedValue,out submited);

            // A reported submit records the flag and time that IsNotSubmittedExpired and later
            // auto-fills read.
            if (submited)
            {
                alreadySubmitted = true;
                submittedDate = DateTime.Now;
            }
        }

        public void Find()
        {
            if (!CanFind)
                return;

            searchBar.Visible = true;
        }

        public void GoBack()
        {
            webView.GoBack();
        }

        public void GoForward()
        {
            webView.GoForward();
        }

        /// <summary>
        /// Opens whatever URL is in the toolbar, while NavigateHome reopens the one computed in
        /// Setup.
        /// </summary>
        public void Navigate()
        {
            webView.Open(toolbar.Url);
        }

        public void NavigateHome()
        {
            webView.Open(url);
        }

        public void RefreshPage()
        {
            webView.ReloadPage();
        }

        public void Stop()
        {
            webView.StopLoading();
            toolbar.StopProgressRoller();
        }

        private void OnButtonPress(object sender, Gtk.KeyPressEventArgs args)
        {
            // Ctrl with f, or with F when Shift or Caps Lock is active, shows the search bar.
            if (UIService.ControlPressed)
            {
                if (args.Event.Key == Gdk.Key.f || args.Event.Key == Gdk.Key.F)
                {
                    Find();
                }
            }
        }
    }
}
