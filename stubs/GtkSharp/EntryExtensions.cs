// Stand-in for GtkSharp: Entry.PlaceholderText of the newer binding (Debian's Gtk.Entry lacks it), through gtk_entry_get/set_placeholder_text of libgtk-3.so.0.
namespace Gtk
{
    using System;
    using System.Runtime.InteropServices;

    public static class EntryExtensions
    {
        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr gtk_entry_get_placeholder_text(IntPtr entry);

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern void gtk_entry_set_placeholder_text(IntPtr entry, IntPtr text);

        extension(Entry entry)
        {
            public string PlaceholderText
            {
                get => GLib.Marshaller.Utf8PtrToString(gtk_entry_get_placeholder_text(entry.Handle));
                set
                {
                    IntPtr nativeText = GLib.Marshaller.StringToPtrGStrdup(value);
                    gtk_entry_set_placeholder_text(entry.Handle, nativeText);
                    GLib.Marshaller.Free(nativeText);
                }
            }
        }
    }
}
