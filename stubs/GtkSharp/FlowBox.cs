// Gtk.FlowBox: a stand-in for the GTK# binding's class that Debian's GTK# 3 (2.99.3, older than GTK 3.12) lacks.
// It calls libgtk-3.so.0 directly; GTK# maps a native GtkFlowBox (from a Glade file too) to this class by its name.
namespace Gtk
{
    using System;
    using System.Runtime.InteropServices;

    public class FlowBox : Gtk.Container
    {
        #region Native
        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr gtk_flow_box_get_type();
        #endregion

        #region Constructors
        public FlowBox(IntPtr raw) : base(raw)
        {
        }
        #endregion

        #region GLib.GType
        public static new GLib.GType GType => new GLib.GType(gtk_flow_box_get_type());
        #endregion
    }
}
