using System;
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.Connections
{
    /// <summary>
    /// A page of an entry's settings window, built from its Glade file: it shows the entry's values and Save puts the changed ones back into the entry.
    /// </summary>
    public class BaseConnectionSettingsView : Gtk.Box, ISettingPage
    {
        #region Constructors

        protected BaseConnectionSettingsView(IntPtr raw) : base(raw)
        {
        }

        #endregion

        #region Properties

        public ConnectionEditMode ConnectionEditMode { get; set; }

        public bool IsViewMode { get; private set; }

        public bool IsTemplateOrDefaultSettingsMode { get; set; }

        protected bool UseCredentialRepository { get; set; }

        protected bool UseHostRepository { get; set; }

        #endregion

        #region Methods

        public virtual bool Save()
        {
            return true;
        }

        public virtual void SetViewOnly()
        {
            this.IsViewMode = true;
            this.SetReadOnly();
        }

        #endregion
    }
}
