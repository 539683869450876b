/*
 * Dashboard preferences page with a single check box. The constructor copies the
 * AutoFocusDashboard option into the check box, and Save copies the check box state back. There is
 * no validation, so Save always reports success.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIR = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public partial class DashboardUserInterfacePreferencesView : BasePreferencesView, ISettingPage
    {
        #region Private Fields

        [Builder.Object] private CheckButton chkAutoFocusDashboard;

        #endregion


        #region Constructors

        public DashboardUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Preferences/UserInterfacePreferences/DashboardUserInterfacePreferencesView.cs"))
        {
        }

        private DashboardUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("DashboardUserInterfacePreferencesView"))
        {
            // Fills the [Builder.Object] fields; chkAutoFocusDashboard is set below, after this
            // call.
            builder.Autoconnect(this);
            
            BuilderHelper.Translate(this);
            Name = "dashboard";
            Title = UIR.butDashboard;
            chkAutoFocusDashboard.Active = OptionManager.Options.AutoFocusDashboard;
        }

        #endregion

        #region ISettingPage implementation

        /// <summary>
        /// Always returns true because a check box cannot hold an invalid value.
        /// </summary>
        public bool Save()
        {
            OptionManager.Options.AutoFocusDashboard = chkAutoFocusDashboard.Active;

            return true;
        }

        #endregion

    }
}
