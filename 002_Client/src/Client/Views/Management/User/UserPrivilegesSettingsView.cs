using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Gtk;

namespace Client.Views.Management.User
{
    /// <summary>
    /// The privileges of a user (legacy security): what it may view, import, export and move, kept in its custom security.
    /// </summary>
    public class UserPrivilegesSettingsView : Gtk.Grid, ISettingPage
    {
        #region Fields
        [Builder.Object] private readonly CheckButton chkAllowDragAndDrop = null;
        [Builder.Object] private readonly CheckButton chkCanExport = null;
        [Builder.Object] private readonly CheckButton chkCanImport = null;
        [Builder.Object] private readonly CheckButton chkCanMove = null;
        [Builder.Object] private readonly CheckButton chkCanViewDetails = null;
        [Builder.Object] private readonly CheckButton chkCanViewGlobalLogs = null;
        [Builder.Object] private readonly CheckButton chkCanViewInformations = null;
        [Builder.Object] private readonly CheckButton chkDenyAddInRoot = null;

        private readonly UserEntity user;
        #endregion

        #region Constructors
        public UserPrivilegesSettingsView(UserEntity user) : this(user, BuilderHelper.CreateBuilder())
        {
        }

        private UserPrivilegesSettingsView(UserEntity user, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.user = user;

            this.LoadSettings();
        }
        #endregion

        #region Methods
        public bool Save()
        {
            var customSecurity = this.user.UserSecurity.GetCustomSecurityObject();
            customSecurity.AllowDragAndDrop = this.chkAllowDragAndDrop.Active;
            customSecurity.CanExport = this.chkCanExport.Active;
            customSecurity.CanImport = this.chkCanImport.Active;
            customSecurity.CanMove = this.chkCanMove.Active;
            customSecurity.CanViewDetails = this.chkCanViewDetails.Active;
            customSecurity.CanViewGlobalLogs = this.chkCanViewGlobalLogs.Active;
            customSecurity.CanViewInformations = this.chkCanViewInformations.Active;
            customSecurity.DenyAddInRoot = this.chkDenyAddInRoot.Active;
            this.user.UserSecurity.CustomSecurity = customSecurity.ToXml();

            return true;
        }

        private void LoadSettings()
        {
            var customSecurity = this.user.UserSecurity.GetCustomSecurityObject();
            this.chkAllowDragAndDrop.Active = customSecurity.AllowDragAndDrop;
            this.chkCanExport.Active = customSecurity.CanExport;
            this.chkCanImport.Active = customSecurity.CanImport;
            this.chkCanMove.Active = customSecurity.CanMove;
            this.chkCanViewDetails.Active = customSecurity.CanViewDetails;
            this.chkCanViewGlobalLogs.Active = customSecurity.CanViewGlobalLogs;
            this.chkCanViewInformations.Active = customSecurity.CanViewInformations;
            this.chkDenyAddInRoot.Active = customSecurity.DenyAddInRoot;
        }
        #endregion
    }
}
