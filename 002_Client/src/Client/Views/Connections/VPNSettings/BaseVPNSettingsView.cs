using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.Connections.VPNSettings
{
    /// <summary>
    /// The page of one kind of VPN in an entry's VPN settings: it fills its controls from the entry and Save puts the values back.
    /// </summary>
    public abstract class BaseVPNSettingsView : BaseConnectionSettingsView
    {
        #region Constructors

        protected BaseVPNSettingsView(IntPtr raw) : base(raw)
        {
        }

        #endregion

        #region Properties

        public abstract VPNApplication Application { get; }

        /// <summary>
        /// The ID of the entry being edited, which can not be its own VPN.
        /// </summary>
        public Guid CurrentConnectionID { get; set; }

        /// <summary>
        /// Whether the entry being edited lives in the private vault.
        /// </summary>
        public bool IsPrivate { get; set; }

        #endregion

        #region Methods

        public abstract void LoadInControls(Connection connection);

        public virtual void RefreshVPNList()
        {
        }

        public virtual void SetControlStates()
        {
        }

        #endregion
    }
}
