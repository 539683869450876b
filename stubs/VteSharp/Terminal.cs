// Stand-in for the VTE terminal widget binding (vte-sharp), which Debian's GTK# lacks: a Vte.Terminal over libvte-2.91.so.0
// through DllImport, with the members that the terminal control calls. Where libvte is missing, IsAvailable is false and
// no Terminal can be made (the caller shows another widget).
namespace Vte
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    public class Terminal : Gtk.Widget
    {
        #region Native
        private const string VTE = "libvte-2.91.so.0";

        [DllImport(VTE, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr vte_terminal_new();

        [DllImport(VTE, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr vte_terminal_get_type();

        [DllImport(VTE, CallingConvention = CallingConvention.Cdecl)]
        private static extern void vte_terminal_feed(IntPtr terminal, byte[] data, IntPtr length);

        [DllImport(VTE, CallingConvention = CallingConvention.Cdecl)]
        private static extern void vte_terminal_reset(IntPtr terminal, bool clearTabstops, bool clearHistory);

        [DllImport(VTE, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr vte_terminal_get_text(IntPtr terminal, IntPtr isSelected, IntPtr userData, IntPtr attributes);

        [DllImport(VTE, CallingConvention = CallingConvention.Cdecl)]
        private static extern long vte_terminal_get_column_count(IntPtr terminal);

        [DllImport(VTE, CallingConvention = CallingConvention.Cdecl)]
        private static extern long vte_terminal_get_row_count(IntPtr terminal);

        [DllImport("libglib-2.0.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern void g_free(IntPtr memory);

        [DllImport("libgobject-2.0.so.0", CallingConvention = CallingConvention.Cdecl)]
        private static extern ulong g_signal_connect_data(IntPtr instance, string signal, IntPtr handler, IntPtr data, IntPtr destroyData, int flags);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CommitCallback(IntPtr terminal, IntPtr text, uint size, IntPtr data);
        #endregion

        #region Variables
        private static bool? isAvailable;
        private readonly CommitCallback commitCallback;
        #endregion

        #region Constructors
        public Terminal(IntPtr raw) : base(raw)
        {
        }

        public Terminal() : base(IntPtr.Zero)
        {
            if (!IsAvailable)
            {
                throw new DllNotFoundException(VTE);
            }

            this.Raw = vte_terminal_new();
            this.commitCallback = this.OnNativeCommit;
            g_signal_connect_data(this.Raw, "commit", Marshal.GetFunctionPointerForDelegate(this.commitCallback), IntPtr.Zero, IntPtr.Zero, 0);
        }
        #endregion

        #region Events
        /// <summary>
        /// Text that the user typed or pasted into the terminal, to be sent to the remote side.
        /// </summary>
        public event EventHandler<string> Commit;
        #endregion

        #region Properties
        public static new GLib.GType GType => new GLib.GType(vte_terminal_get_type());

        /// <summary>
        /// Whether libvte-2.91 can be loaded here.
        /// </summary>
        public static bool IsAvailable
        {
            get
            {
                if (!isAvailable.HasValue)
                {
                    try
                    {
                        vte_terminal_get_type();
                        isAvailable = true;
                    }
                    catch (DllNotFoundException)
                    {
                        isAvailable = false;
                    }
                    catch (EntryPointNotFoundException)
                    {
                        isAvailable = false;
                    }
                }

                return isAvailable.Value;
            }
        }

        /// <summary>
        /// How many characters a line of the terminal holds at its present size.
        /// </summary>
        public int ColumnCount => (int)vte_terminal_get_column_count(this.Handle);

        /// <summary>
        /// How many lines the terminal shows at its present size.
        /// </summary>
        public int RowCount => (int)vte_terminal_get_row_count(this.Handle);

        /// <summary>
        /// The text that the terminal shows now (its screen and scroll-back), without the escape sequences.
        /// </summary>
        public string Text
        {
            get
            {
                IntPtr text = vte_terminal_get_text(this.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                if (text == IntPtr.Zero)
                {
                    return string.Empty;
                }

                try
                {
                    return GLib.Marshaller.Utf8PtrToString(text);
                }
                finally
                {
                    g_free(text);
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows the text (with its escape sequences) as received from the remote side.
        /// </summary>
        public void Feed(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text ?? string.Empty);
            vte_terminal_feed(this.Handle, data, new IntPtr(data.Length));
        }

        public void Reset(bool clearTabstops, bool clearHistory)
        {
            vte_terminal_reset(this.Handle, clearTabstops, clearHistory);
        }

        private void OnNativeCommit(IntPtr terminal, IntPtr text, uint size, IntPtr data)
        {
            var bytes = new byte[size];
            Marshal.Copy(text, bytes, 0, (int)size);
            this.Commit?.Invoke(this, Encoding.UTF8.GetString(bytes));
        }
        #endregion
    }
}
