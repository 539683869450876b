using System;
using System.Runtime.InteropServices;
using Gtk;

namespace Client.Controls
{
    /// <summary>
    /// A web page view over WebKitGTK (libwebkit2gtk-4.1). Where the library is missing, it shows a notice instead and its calls do nothing.
    /// </summary>
    public class WebView : EventBox
    {
        #region Constants
        private const string WEBKIT = "libwebkit2gtk-4.1.so.0";
        private const string GOBJECT = "libgobject-2.0.so.0";
        private const uint FIND_CASE_INSENSITIVE = 1;
        private const uint FIND_WRAP_AROUND = 16;
        #endregion

        #region Variables
        private readonly IntPtr webView;
        private readonly DecidePolicyCallback decidePolicyCallback;
        private readonly LoadChangedCallback loadChangedCallback;
        #endregion

        #region Constructors
        public WebView(IntPtr webView, IntPtr view)
        {
            this.webView = webView;

            if (view != IntPtr.Zero && GLib.Object.GetObject(view) is Widget widget)
            {
                this.decidePolicyCallback = this.OnNativeDecidePolicy;
                this.loadChangedCallback = this.OnNativeLoadChanged;
                g_signal_connect_data(webView, "decide-policy", Marshal.GetFunctionPointerForDelegate(this.decidePolicyCallback), IntPtr.Zero, IntPtr.Zero, 0);
                g_signal_connect_data(webView, "load-changed", Marshal.GetFunctionPointerForDelegate(this.loadChangedCallback), IntPtr.Zero, IntPtr.Zero, 0);
                widget.Expand = true;
                this.Add(widget);
            }
            else
            {
                this.Add(new Label("The web view is not available: WebKitGTK (libwebkit2gtk-4.1) is not installed."));
            }
        }
        #endregion

        #region Delegates
        public delegate bool DecidePolicyHandler(IntPtr view, IntPtr decision, WebKitPolicyDecisionType type);

        public delegate bool LoadChangedHandler(LoadChangedStruct evnt);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool DecidePolicyCallback(IntPtr view, IntPtr decision, int type, IntPtr data);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void LoadChangedCallback(IntPtr view, int loadEvent, IntPtr data);
        #endregion

        #region Events
        public event DecidePolicyHandler OnDecidePolicyHandler;

        public event LoadChangedHandler OnLoadChanged;
        #endregion

        #region Enums
        public enum WebKitPolicyDecisionType
        {
            NAVIGATION_ACTION = 0,
            NavigationAction = NAVIGATION_ACTION
        }
        #endregion

        #region Structs
        public struct LoadChangedStruct
        {
            public int evntType;
        }
        #endregion

        #region Properties
        private bool IsAvailable => this.webView != IntPtr.Zero;
        #endregion

        #region Methods
        /// <summary>
        /// A new native web view; IntPtr.Zero when WebKitGTK is not installed.
        /// </summary>
        public static IntPtr NewWebView()
        {
            // WebKitGTK's DMA-BUF renderer draws the page over the windows above it where no compositor runs (an X display
            // without a window manager): a dialog over the dashboard looked as if it were under the main window. The
            // shared-memory renderer draws within the view; a value set by the user is kept.
            if (Environment.GetEnvironmentVariable("WEBKIT_DISABLE_DMABUF_RENDERER") == null)
            {
                Environment.SetEnvironmentVariable("WEBKIT_DISABLE_DMABUF_RENDERER", "1");
            }

            try
            {
                return webkit_web_view_new();
            }
            catch (DllNotFoundException)
            {
                return IntPtr.Zero;
            }
            catch (EntryPointNotFoundException)
            {
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// The GTK widget of a native web view: the web view itself.
        /// </summary>
        public static IntPtr webview_get_view(IntPtr webView)
        {
            return webView;
        }

        public void AcceptCookies()
        {
            if (!this.IsAvailable)
            {
                return;
            }

            IntPtr context = webkit_web_view_get_context(this.webView);
            webkit_cookie_manager_set_accept_policy(webkit_web_context_get_cookie_manager(context), 0);
        }

        public bool CanGoBack()
        {
            return this.IsAvailable && webkit_web_view_can_go_back(this.webView);
        }

        public bool CanGoForward()
        {
            return this.IsAvailable && webkit_web_view_can_go_forward(this.webView);
        }

        public void CloseWebView()
        {
            if (this.IsAvailable)
            {
                webkit_web_view_stop_loading(this.webView);
                webkit_web_view_try_close(this.webView);
            }
        }

        public void Find(string text)
        {
            if (!this.IsAvailable)
            {
                return;
            }

            IntPtr controller = webkit_web_view_get_find_controller(this.webView);

            if (string.IsNullOrEmpty(text))
            {
                webkit_find_controller_search_finish(controller);
                return;
            }

            webkit_find_controller_search(controller, text, FIND_CASE_INSENSITIVE | FIND_WRAP_AROUND, uint.MaxValue);
        }

        public void FindFinish()
        {
            if (this.IsAvailable)
            {
                webkit_find_controller_search_finish(webkit_web_view_get_find_controller(this.webView));
            }
        }

        public void FindNext()
        {
            if (this.IsAvailable)
            {
                webkit_find_controller_search_next(webkit_web_view_get_find_controller(this.webView));
            }
        }

        public void FindPrevious()
        {
            if (this.IsAvailable)
            {
                webkit_find_controller_search_previous(webkit_web_view_get_find_controller(this.webView));
            }
        }

        public string GetDecisionUri(IntPtr decision)
        {
            if (!this.IsAvailable || decision == IntPtr.Zero)
            {
                return null;
            }

            IntPtr action = webkit_navigation_policy_decision_get_navigation_action(decision);
            IntPtr request = action == IntPtr.Zero ? IntPtr.Zero : webkit_navigation_action_get_request(action);
            return request == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(webkit_uri_request_get_uri(request));
        }

        public string GetUri()
        {
            return this.IsAvailable ? Marshal.PtrToStringAnsi(webkit_web_view_get_uri(this.webView)) : null;
        }

        public void GoBack()
        {
            if (this.IsAvailable)
            {
                webkit_web_view_go_back(this.webView);
            }
        }

        public void GoForward()
        {
            if (this.IsAvailable)
            {
                webkit_web_view_go_forward(this.webView);
            }
        }

        public void LoadHtml(string html)
        {
            if (this.IsAvailable)
            {
                webkit_web_view_load_html(this.webView, html ?? string.Empty, null);
            }
        }

        public void Open(string url)
        {
            if (this.IsAvailable && !string.IsNullOrEmpty(url))
            {
                webkit_web_view_load_uri(this.webView, url);
            }
        }

        public void ReloadPage()
        {
            if (this.IsAvailable)
            {
                webkit_web_view_reload(this.webView);
            }
        }

        public void RunJavaScript(string script)
        {
            if (this.IsAvailable && !string.IsNullOrEmpty(script))
            {
                webkit_web_view_run_javascript(this.webView, script, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            }
        }

        public void StopLoading()
        {
            if (this.IsAvailable)
            {
                webkit_web_view_stop_loading(this.webView);
            }
        }

        private bool OnNativeDecidePolicy(IntPtr view, IntPtr decision, int type, IntPtr data)
        {
            return this.OnDecidePolicyHandler?.Invoke(view, decision, (WebKitPolicyDecisionType)type) ?? false;
        }

        private void OnNativeLoadChanged(IntPtr view, int loadEvent, IntPtr data)
        {
            this.OnLoadChanged?.Invoke(new LoadChangedStruct { evntType = loadEvent });
        }
        #endregion

        #region Native
        [DllImport(GOBJECT, CallingConvention = CallingConvention.Cdecl)]
        private static extern ulong g_signal_connect_data(IntPtr instance, string signal, IntPtr handler, IntPtr data, IntPtr destroyData, int flags);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr webkit_web_view_new();

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr webkit_web_view_get_context(IntPtr view);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr webkit_web_context_get_cookie_manager(IntPtr context);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern void webkit_cookie_manager_set_accept_policy(IntPtr manager, int policy);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool webkit_web_view_can_go_back(IntPtr view);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool webkit_web_view_can_go_forward(IntPtr view);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern void webkit_web_view_go_back(IntPtr view);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern void webkit_web_view_go_forward(IntPtr view);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr webkit_web_view_get_uri(IntPtr view);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern void webkit_web_view_load_html(IntPtr view, string content, string baseUri);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern void webkit_web_view_load_uri(IntPtr view, string uri);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern void webkit_web_view_reload(IntPtr view);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern void webkit_web_view_run_javascript(IntPtr view, string script, IntPtr cancellable, IntPtr callback, IntPtr userData);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern void webkit_web_view_stop_loading(IntPtr view);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern void webkit_web_view_try_close(IntPtr view);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr webkit_web_view_get_find_controller(IntPtr view);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern void webkit_find_controller_search(IntPtr controller, string text, uint options, uint maxMatchCount);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern void webkit_find_controller_search_next(IntPtr controller);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern void webkit_find_controller_search_previous(IntPtr controller);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern void webkit_find_controller_search_finish(IntPtr controller);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr webkit_navigation_policy_decision_get_navigation_action(IntPtr decision);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr webkit_navigation_action_get_request(IntPtr action);

        [DllImport(WEBKIT, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr webkit_uri_request_get_uri(IntPtr request);
        #endregion
    }
}
