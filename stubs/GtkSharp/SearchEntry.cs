// Gtk.SearchEntry: a stand-in for the GTK# binding's class that Debian's GTK# 3 (2.99.3, older than GTK 3.6) lacks.
// It calls libgtk-3.so.0 directly; GTK# maps a native GtkSearchEntry (from a Glade file too) to this class by its name.
// PlaceholderText is here because Debian's Gtk.Entry lacks it (GTK 3.2) and callers set it on a SearchEntry;
// the SearchChanged event lets Gtk.Builder.Autoconnect wire a Glade "search-changed" handler (OnSearchChanged).
namespace Gtk
{
    using System;
    using System.Runtime.InteropServices;

    public class SearchEntry : Gtk.Entry
    {
        #region Native
        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr gtk_search_entry_get_type();

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr gtk_search_entry_new();

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr gtk_entry_get_placeholder_text(IntPtr entry);

        [DllImport("libgtk-3.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern void gtk_entry_set_placeholder_text(IntPtr entry, IntPtr text);
        #endregion

        #region Constructors
        public SearchEntry(IntPtr raw) : base(raw)
        {
        }

        public SearchEntry() : base(IntPtr.Zero)
        {
            if (this.GetType() != typeof(SearchEntry))
            {
                this.CreateNativeObject(new string[0], new GLib.Value[0]);
                return;
            }

            this.Raw = gtk_search_entry_new();
        }
        #endregion

        #region GLib.GType
        public static new GLib.GType GType => new GLib.GType(gtk_search_entry_get_type());
        #endregion

        #region System.String
        public string PlaceholderText
        {
            get => GLib.Marshaller.Utf8PtrToString(gtk_entry_get_placeholder_text(this.Handle));
            set
            {
                IntPtr nativeText = GLib.Marshaller.StringToPtrGStrdup(value);
                gtk_entry_set_placeholder_text(this.Handle, nativeText);
                GLib.Marshaller.Free(nativeText);
            }
        }
        #endregion

        [GLib.Signal("search-changed")]
        public event EventHandler SearchChanged
        {
            add => this.AddSignalHandler("search-changed", value);
            remove => this.RemoveSignalHandler("search-changed", value);
        }
    }
}
