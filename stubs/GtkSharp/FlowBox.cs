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

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr gtk_flow_box_new();

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint gtk_flow_box_get_max_children_per_line(IntPtr box);

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern void gtk_flow_box_set_max_children_per_line(IntPtr box, uint nChildren);

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern int gtk_flow_box_get_selection_mode(IntPtr box);

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern void gtk_flow_box_set_selection_mode(IntPtr box, int mode);
        #endregion

        #region Constructors
        public FlowBox(IntPtr raw) : base(raw)
        {
        }

        public FlowBox() : base(IntPtr.Zero)
        {
            if (this.GetType() != typeof(FlowBox))
            {
                this.CreateNativeObject(new string[0], new GLib.Value[0]);
                return;
            }

            this.Raw = gtk_flow_box_new();
        }
        #endregion

        #region Properties
        public uint MaxChildrenPerLine
        {
            get => gtk_flow_box_get_max_children_per_line(this.Handle);
            set => gtk_flow_box_set_max_children_per_line(this.Handle, value);
        }

        public Gtk.SelectionMode SelectionMode
        {
            get => (Gtk.SelectionMode)gtk_flow_box_get_selection_mode(this.Handle);
            set => gtk_flow_box_set_selection_mode(this.Handle, (int)value);
        }
        #endregion

        #region GLib.GType
        public static new GLib.GType GType => new GLib.GType(gtk_flow_box_get_type());
        #endregion
    }
}
