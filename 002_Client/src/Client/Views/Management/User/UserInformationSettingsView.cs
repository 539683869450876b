using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Management.User
{
    /// <summary>
    /// The profile of a user: first and last name, department and cell phone.
    /// </summary>
    public class UserInformationSettingsView : Gtk.Grid, ISettingPage
    {
        #region Fields
        [Builder.Object] private readonly Entry txtCellPhone = null;
        [Builder.Object] private readonly Entry txtDepartment = null;
        [Builder.Object] private readonly Entry txtFirstName = null;
        [Builder.Object] private readonly Entry txtLastName = null;

        private readonly UserEntity user;
        #endregion

        #region Constructors
        public UserInformationSettingsView(UserEntity user, ISecurityManager manager) : this(user, BuilderHelper.CreateBuilder())
        {
        }

        private UserInformationSettingsView(UserEntity user, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.user = user;

            var profile = user.UserProfile ?? new UserProfileEntity();
            this.txtCellPhone.Text = profile.CellPhone ?? string.Empty;
            this.txtDepartment.Text = profile.Department ?? string.Empty;
            this.txtFirstName.Text = profile.FirstName ?? string.Empty;
            this.txtLastName.Text = profile.LastName ?? string.Empty;
        }
        #endregion

        #region Methods
        public bool Save()
        {
            if (this.user.UserProfile == null)
            {
                this.user.UserProfile = new UserProfileEntity { UserID = this.user.UserSecurity.ID };
            }

            this.user.UserProfile.CellPhone = this.txtCellPhone.Text;
            this.user.UserProfile.Department = this.txtDepartment.Text;
            this.user.UserProfile.FirstName = this.txtFirstName.Text;
            this.user.UserProfile.LastName = this.txtLastName.Text;

            return true;
        }
        #endregion
    }
}
