using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Client.Interfaces;
using Client.Views.Embedded;
using Client.Windows;
using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The sessions and views shown inside the main window: each opened session is the embedded view of its kind, in a tab
    /// beside the dashboard, or in its own window when opened external or full screen.
    /// </summary>
    public static class EmbeddedViewManager
    {
        #region Members
        private static readonly HashSet<IEmbeddedView> Closing = new HashSet<IEmbeddedView>();
        private static readonly List<Gtk.Window> SessionWindows = new List<Gtk.Window>();

        /// <summary>
        /// The kinds of entries that open in an embedded view, each with the view that shows its session.
        /// </summary>
        private static readonly Dictionary<ConnectionType, Func<EmbeddedConnectionResult, BaseEmbeddedView>> Views = new Dictionary<ConnectionType, Func<EmbeddedConnectionResult, BaseEmbeddedView>>
        {
            [ConnectionType.SSHShell] = result => new EmbeddedSshTerminalView(result),
            [ConnectionType.SSHTunnel] = result => new EmbeddedNativeSSHTunnelView(result),
            [ConnectionType.NativeSshTunnel] = result => new EmbeddedNativeSSHTunnelView(result),
            [ConnectionType.Telnet] = result => new EmbeddedTelnetTerminalView(result),
            [ConnectionType.RDPConfigured] = result => new EmbeddedRDPView(result),
            [ConnectionType.VNC] = result => new EmbeddedVNCView(result),
            [ConnectionType.AppleRemoteDesktop] = result => new EmbeddedARDView(result),
            [ConnectionType.SolroTiarkDashboard] = result => new EmbeddedSolroTiarkDashboardView(result),
        };
        #endregion

        #region Properties
        /// <summary>
        /// The embedded views that the main window shows.
        /// </summary>
        public static IEmbeddedView[] Children => GetEmbeddedViews();
        #endregion

        #region Methods
        public static void CloseAllEmbeddedView()
        {
            foreach (IEmbeddedView view in GetEmbeddedViews())
            {
                Close(view);
            }
        }

        /// <summary>
        /// Ends the session of the view and takes the view out of the window (its tab, or its own window); once no view of
        /// its entry is left, the entry is no longer opened.
        /// </summary>
        public static void Close(IEmbeddedView view)
        {
            if (view == null)
            {
                return;
            }

            ThreadManager.Invoke(() =>
            {
                if (!Closing.Add(view))
                {
                    return;
                }

                try
                {
                    view.Close();
                    (view as BaseEmbeddedView)?.Disconnect();

                    if (view is Widget widget)
                    {
                        Gtk.Window window = SessionWindows.FirstOrDefault(w => w.Child == widget);
                        (widget.Parent as Container)?.Remove(widget);
                        widget.Destroy();

                        if (window != null)
                        {
                            SessionWindows.Remove(window);
                            window.Destroy();
                        }
                    }

                    if (view.Connection != null && GetEmbeddedView(view.Connection) == null)
                    {
                        ConnectionService.CloseConnection(view.Connection);
                        UIManager.FrmMain?.RefreshDashboard();
                    }
                }
                finally
                {
                    Closing.Remove(view);
                }
            }, true, false);
        }

        /// <summary>
        /// Closes the views of the entry's sessions (on the main loop's thread, from whichever thread the session ended).
        /// </summary>
        public static void CloseEmbeddedViews(Connection connection)
        {
            ThreadManager.Invoke(() =>
            {
                foreach (IEmbeddedView view in GetEmbeddedViews().Where(v => v.Connection != null && v.Connection.ID == connection.ID).ToArray())
                {
                    Close(view);
                }
            }, true, false);
        }

        /// <summary>
        /// Brings forward the first embedded view whose place matches: its tab is selected and it takes the focus; false when none matches.
        /// </summary>
        public static bool FocusEmbeddedView(Func<EmbeddedViewContainer, bool> predicate)
        {
            IEmbeddedView view = GetEmbeddedViews().FirstOrDefault(v => predicate(new EmbeddedViewContainer(v)));
            if (!(view is Widget widget))
            {
                return false;
            }

            for (Widget child = widget, parent = widget.Parent; parent != null; child = parent, parent = parent.Parent)
            {
                if (parent is Notebook notebook)
                {
                    notebook.CurrentPage = notebook.PageNum(child);
                }
            }

            widget.GrabFocus();
            return true;
        }

        public static IEmbeddedView GetEmbeddedView(Connection connection)
        {
            return connection == null ? null : GetEmbeddedViews().FirstOrDefault(v => v.Connection != null && v.Connection.ID == connection.ID);
        }

        public static IEmbeddedView[] GetEmbeddedViews()
        {
            var views = new List<IEmbeddedView>();
            Collect(UIManager.FrmMain as Gtk.Window, views);
            SessionWindows.ForEach(window => Collect(window, views));
            return views.ToArray();
        }

        /// <summary>
        /// Shows the settings of an entry that opens embedded, in view mode.
        /// </summary>
        public static void OpenEmbeddedForm(Connection connection, BaseConnectionSettingsWindow window)
        {
            if (window == null)
            {
                return;
            }

            try
            {
                window.Run();
            }
            finally
            {
                window.Destroy();
            }
        }

        public static void OpenEmbeddedLogView()
        {
            string text = File.Exists(LogService.LogFileName) ? File.ReadAllText(LogService.LogFileName) : string.Empty;
            var window = new ViewLogWindow(text, LogService.LogFileName, true);

            try
            {
                window.Run();
            }
            finally
            {
                window.Destroy();
            }
        }

        /// <summary>
        /// Whether the view's session is connected: its terminal session, or its remote screen.
        /// </summary>
        public static bool IsConnected(IEmbeddedView view)
        {
            switch (view)
            {
                case IDaldevelTerminalView terminalView:
                    return terminalView.Terminal.TerminalControl.IsSessionConnected;
                case EmbeddedNativeSSHTunnelView tunnelView:
                    return tunnelView.GetTerminal().IsSessionConnected;
                default:
                    return (view as BaseEmbeddedView)?.Connected ?? false;
            }
        }

        /// <summary>
        /// Opens the entry of the result in the embedded view of its kind: in a tab beside the dashboard, or in its own window
        /// (Open External, Full Screen, or no main window); the view connects once shown (a view that does not connect by
        /// itself is connected on a background thread, so that its questions can be asked). Null when the kind has no view or
        /// the view refuses the entry's settings.
        /// </summary>
        public static IEmbeddedView OpenEmbeddedView(EmbeddedConnectionResult result)
        {
            BaseEmbeddedView view = CreateEmbeddedView(result);
            if (view == null)
            {
                return null;
            }

            if (!view.Setup(result.Connection, result.Mode))
            {
                view.Destroy();
                return null;
            }

            string title = result.Connection.Name ?? string.Empty;
            var notebook = (UIManager.FrmMain as MainWindow)?.SessionTabs;
            if (notebook == null || result.Mode == OpenConnectionMode.External || result.Mode == OpenConnectionMode.FullScreen)
            {
                Gtk.Window window = AddWindow(view, title, () => ActionManager.CloseConnection(view.Connection));
                if (result.Mode == OpenConnectionMode.FullScreen)
                {
                    window.Fullscreen();
                }
            }
            else
            {
                AddTab(notebook, view, title, () => ActionManager.CloseConnection(view.Connection));
            }

            ThreadManager.Execute(() => view.Connect());
            return view;
        }

        /// <summary>
        /// Shows a report's result in its viewer, in a tab beside the dashboard (its own window when there is no main window).
        /// </summary>
        public static void OpenReportViewer(ReportDescriptor descriptor, ReportResult result)
        {
            var view = new EmbeddedReportViewerView(descriptor, result);
            var notebook = (UIManager.FrmMain as MainWindow)?.SessionTabs;
            if (notebook == null)
            {
                AddWindow(view, descriptor.Name, () => Close(view));
            }
            else
            {
                AddTab(notebook, view, descriptor.Name, () => Close(view));
            }
        }

        /// <summary>
        /// Runs the main loop until a view of the entry is connected (its terminal session, or its remote screen), for
        /// the given time at most; false when none got connected.
        /// </summary>
        public static bool WaitConnected(Connection connection, int timeout)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < timeout)
            {
                IEmbeddedView view = GetEmbeddedView(connection);
                if (view == null)
                {
                    return false;
                }

                if (IsConnected(view))
                {
                    return true;
                }

                while (Gtk.Application.EventsPending())
                {
                    Gtk.Application.RunIteration(false);
                }

                System.Threading.Thread.Sleep(20);
            }

            return false;
        }

        /// <summary>
        /// Whether entries of the kind open in an embedded view.
        /// </summary>
        public static bool SupportsEmbeddedView(Connection connection)
        {
            return connection != null && Views.ContainsKey(connection.ConnectionType);
        }

        public static void RefreshDashboard(IConnectionSource source)
        {
            UIManager.FrmMain?.RefreshDashboard();
        }

        /// <summary>
        /// Adds the view as the current tab of the window's notebook, its label with a button that closes it.
        /// </summary>
        private static void AddTab(Notebook notebook, Widget view, string title, System.Action close)
        {
            var tab = new Box(Orientation.Horizontal, 4);
            var button = new Button { Relief = ReliefStyle.None, Image = new Image(Stock.Close, IconSize.Menu), TooltipText = Daldevel.RemoteDesktopManager.Properties.UIResources.mnuCloseConnection };
            button.Clicked += (sender, args) => close();
            tab.PackStart(new Label(title), true, true, 0);
            tab.PackStart(button, false, false, 0);
            tab.ShowAll();
            notebook.AppendPage(view, tab);
            view.ShowAll();
            notebook.CurrentPage = notebook.PageNum(view);
        }

        /// <summary>
        /// Shows the view in a window of its own, whose close button runs close (which takes the view and the window away).
        /// </summary>
        private static Gtk.Window AddWindow(Widget view, string title, System.Action close)
        {
            var window = new Gtk.Window(title) { DefaultWidth = 1024, DefaultHeight = 700 };
            window.Add(view);
            window.DeleteEvent += (sender, args) =>
            {
                args.RetVal = true;
                close();
            };
            SessionWindows.Add(window);
            window.ShowAll();
            return window;
        }

        private static BaseEmbeddedView CreateEmbeddedView(EmbeddedConnectionResult result)
        {
            return Views.TryGetValue(result.Connection.ConnectionType, out var create) ? create(result) : null;
        }

        private static void Collect(Widget widget, List<IEmbeddedView> views)
        {
            if (widget is IEmbeddedView view)
            {
                views.Add(view);
            }

            if (widget is Container container)
            {
                foreach (Widget child in container.Children)
                {
                    Collect(child, views);
                }
            }
        }
        #endregion
    }
}
