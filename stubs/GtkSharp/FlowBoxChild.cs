// Gtk.FlowBoxChild: a stand-in for the GTK# binding's class that Debian's GTK# 3 (2.99.3, older than GTK 3.12) lacks.
// It calls libgtk-3.so.0 directly; GTK# maps a native GtkFlowBoxChild (from a Glade file too) to this class by its name.
namespace Gtk
{
    using System;
    using System.Runtime.InteropServices;

    public class FlowBoxChild : Gtk.Bin
    {
        #region Native
        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr gtk_flow_box_child_get_type();

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr gtk_flow_box_child_new();
        #endregion

        #region Constructors
        public FlowBoxChild(IntPtr raw) : base(raw)
        {
        }

        public FlowBoxChild() : base(IntPtr.Zero)
        {
            if (this.GetType() != typeof(FlowBoxChild))
            {
                this.CreateNativeObject(new string[0], new GLib.Value[0]);
                return;
            }

            this.Raw = gtk_flow_box_child_new();
        }
        #endregion

        #region GLib.GType
        public static new GLib.GType GType => new GLib.GType(gtk_flow_box_child_get_type());
        #endregion
    }
}
