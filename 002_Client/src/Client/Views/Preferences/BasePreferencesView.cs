using System;

namespace Client.Views.Preferences
{
    /// <summary>
    /// A page of the preferences window, built from its Glade file, with the title it is listed under.
    /// </summary>
    public class BasePreferencesView : Gtk.Box
    {
        #region Constructors
        protected BasePreferencesView(IntPtr raw) : base(raw)
        {
        }
        #endregion

        #region Properties
        public string Title { get; protected set; }
        #endregion
    }
}
