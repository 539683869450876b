using System;

namespace Client.Windows
{
    /// <summary>
    /// A top-level window over the GtkWindow that a Glade file holds.
    /// </summary>
    public class BaseWindow : Gtk.Window
    {
        #region Constructors
        public BaseWindow(IntPtr raw) : base(raw)
        {
        }
        #endregion
    }
}
