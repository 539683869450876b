// Gtk.Popover: a stand-in for the GTK# binding's class that Debian's GTK# 3 (2.99.3, older than GTK 3.12) lacks.
// It calls libgtk-3.so.0 directly; GTK# maps a native GtkPopover (from a Glade file too) to this class by its name.
// Opacity is here because Debian's Gtk.Widget lacks it (GTK 3.8) and NotificationBox, a Popover, uses it;
// the Closed event lets Gtk.Builder.Autoconnect wire a Glade "closed" handler (NotificationBox.OnClosed).
namespace Gtk
{
    using System;
    using System.Runtime.InteropServices;

    public class Popover : Gtk.Bin
    {
        #region Native
        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr gtk_popover_get_type();

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr gtk_popover_get_relative_to(IntPtr popover);

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern void gtk_popover_set_relative_to(IntPtr popover, IntPtr relativeTo);

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern void gtk_popover_popup(IntPtr popover);

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern double gtk_widget_get_opacity(IntPtr widget);

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern void gtk_widget_set_opacity(IntPtr widget, double opacity);
        #endregion

        #region Constructors
        public Popover(IntPtr raw) : base(raw)
        {
        }
        #endregion

        #region GLib.GType
        public static new GLib.GType GType => new GLib.GType(gtk_popover_get_type());
        #endregion

        #region Gtk.Widget
        public Widget RelativeTo
        {
            get => GLib.Object.GetObject(gtk_popover_get_relative_to(this.Handle)) as Widget;
            set => gtk_popover_set_relative_to(this.Handle, value?.Handle ?? IntPtr.Zero);
        }
        #endregion

        #region System.Double
        public double Opacity
        {
            get => gtk_widget_get_opacity(this.Handle);
            set => gtk_widget_set_opacity(this.Handle, value);
        }
        #endregion

        [GLib.Signal("closed")]
        public event EventHandler Closed
        {
            add => this.AddSignalHandler("closed", value);
            remove => this.RemoveSignalHandler("closed", value);
        }

        public void Popup()
        {
            gtk_popover_popup(this.Handle);
        }
    }
}
