using System;

namespace Client.Windows
{
    /// <summary>
    /// A modal dialog over the GtkDialog that a Glade file holds: the windows run it and answer with a response.
    /// </summary>
    public class BaseModalDialog : Gtk.Dialog
    {
        #region Constructors
        public BaseModalDialog(IntPtr raw) : base(raw)
        {
            this.Modal = true;
        }
        #endregion
    }
}
