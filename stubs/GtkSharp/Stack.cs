// Gtk.Stack: a stand-in for the GTK# binding's class that Debian's GTK# 3 (2.99.3, older than GTK 3.10) lacks.
// It calls libgtk-3.so.0 directly; GTK# maps a native GtkStack (from a Glade file too) to this class by its name.
namespace Gtk
{
    using System;
    using System.Runtime.InteropServices;

    public class Stack : Gtk.Container
    {
        #region Native
        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr gtk_stack_get_type();

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr gtk_stack_new();

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern void gtk_stack_add_titled(IntPtr stack, IntPtr child, IntPtr name, IntPtr title);

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern void gtk_stack_add_named(IntPtr stack, IntPtr child, IntPtr name);

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern void gtk_stack_set_visible_child_full(IntPtr stack, IntPtr name, int transition);

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr gtk_stack_get_visible_child_name(IntPtr stack);

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern void gtk_stack_set_visible_child_name(IntPtr stack, IntPtr name);
        #endregion

        #region Constructors
        public Stack(IntPtr raw) : base(raw)
        {
        }

        public Stack() : base(IntPtr.Zero)
        {
            if (this.GetType() != typeof(Stack))
            {
                this.CreateNativeObject(new string[0], new GLib.Value[0]);
                return;
            }

            this.Raw = gtk_stack_new();
        }
        #endregion

        #region GLib.GType
        public static new GLib.GType GType => new GLib.GType(gtk_stack_get_type());
        #endregion

        #region System.String
        public string VisibleChildName
        {
            get => GLib.Marshaller.Utf8PtrToString(gtk_stack_get_visible_child_name(this.Handle));
            set
            {
                IntPtr nativeName = GLib.Marshaller.StringToPtrGStrdup(value);
                gtk_stack_set_visible_child_name(this.Handle, nativeName);
                GLib.Marshaller.Free(nativeName);
            }
        }
        #endregion

        public void AddTitled(Widget child, string name, string title)
        {
            IntPtr nativeName = GLib.Marshaller.StringToPtrGStrdup(name);
            IntPtr nativeTitle = GLib.Marshaller.StringToPtrGStrdup(title);
            gtk_stack_add_titled(this.Handle, child?.Handle ?? IntPtr.Zero, nativeName, nativeTitle);
            GLib.Marshaller.Free(nativeName);
            GLib.Marshaller.Free(nativeTitle);
        }

        public void AddNamed(Widget child, string name)
        {
            IntPtr nativeName = GLib.Marshaller.StringToPtrGStrdup(name);
            gtk_stack_add_named(this.Handle, child?.Handle ?? IntPtr.Zero, nativeName);
            GLib.Marshaller.Free(nativeName);
        }

        public void SetVisibleChildFull(string name, StackTransitionType transition)
        {
            IntPtr nativeName = GLib.Marshaller.StringToPtrGStrdup(name);
            gtk_stack_set_visible_child_full(this.Handle, nativeName, (int)transition);
            GLib.Marshaller.Free(nativeName);
        }
    }
}
