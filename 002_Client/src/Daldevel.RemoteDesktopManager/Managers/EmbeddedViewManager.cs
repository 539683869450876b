using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Client.Interfaces;
using Client.Windows;
using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The sessions and views shown inside the main window.
    /// </summary>
    public static class EmbeddedViewManager
    {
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
                view.Close();
            }
        }

        /// <summary>
        /// Ends the session of the view and takes the view out of the window.
        /// </summary>
        public static void Close(IEmbeddedView view)
        {
            if (view == null)
            {
                return;
            }

            view.Close();

            if (view is Widget widget)
            {
                (widget.Parent as Container)?.Remove(widget);
                widget.Destroy();
            }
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

        public static void RefreshDashboard(IConnectionSource source)
        {
            UIManager.FrmMain?.RefreshDashboard();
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
