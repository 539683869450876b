/*
 * Dialog that applies the same edits to several users at once. It can override the offline mode,
 * override the authentication type, and copy each account email into the login email. The
 * constructor fills the combo boxes, then sets visibility and sensitivity, which each checkbox
 * toggle re-evaluates. OK calls Save, which changes the given UserEntity objects in place and
 * records each modified user once in ChangedUsers. Nothing here writes them to the data source.
 */
using Client.Helpers;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Client.Windows.Management.User
{
    public class UserInfoBatchEditWindow : BaseModalDialog
    {
        /// <summary>
        /// Both combo box models keep the enum value in column 1.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object]
        private readonly Label lblOfflineMode;
        [Builder.Object]
        private readonly Label lblAuthenticationType;
        [Builder.Object]
        private readonly CheckButton chkOverrideOfflineMode;
        [Builder.Object]
        private readonly CheckButton chkOverrideAuthenticationType;
        [Builder.Object]
        private readonly CheckButton chkCopyEmailToLoginEmail;
        [Builder.Object]
        private readonly ComboBox cbOfflineMode;
        [Builder.Object]
        private readonly ComboBox cbAuthenticationType;

        private readonly ISecurityManager manager;
        private readonly UserEntity[] users;
        /// <summary>
        /// Users modified by Save, each at most once, in the order they were first changed.
        /// </summary>
        private readonly List<UserEntity> changedUsers = new List<UserEntity>();

        public UserInfoBatchEditWindow(UserEntity[] users, ISecurityManager securityManager) : this(users, securityManager, BuilderHelper.CreateBuilder())
        {
        }

        private UserInfoBatchEditWindow(UserEntity[] users, ISecurityManager securityManager, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.users = users;
            this.manager = securityManager;

            LoadSettings();
            SetControlStates();
        }

        public UserEntity[] ChangedUsers => this.changedUsers.ToArray();

        /// <summary>
        /// With no active item it falls back to default(OfflineMode).
        /// </summary>
        private OfflineMode CurrentOfflineMode => this.cbOfflineMode.GetActiveIter(out var iter) ? (OfflineMode)this.cbOfflineMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : default(OfflineMode);

        /// <summary>
        /// Falls back to Password when nothing is selected, for example when LoadSettings found no
        /// supported types and left the combo empty.
        /// </summary>
        private ServerUserType CurrentAuthenticationType => this.cbAuthenticationType.GetActiveIter(out var iter) ? (ServerUserType)this.cbAuthenticationType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : ServerUserType.Password;

        private void AddToChangedUsers(UserEntity userEntity)
        {
            // Keeps a user listed once even when two or three options change it.
            if (this.changedUsers.Contains(userEntity))
                return;
            this.changedUsers.Add(userEntity);
        }

        private void Save()
        {
            this.users.ForEach(u =>
            {
                if (this.chkOverrideOfflineMode.Active)
                {
                    // Offline mode lives in the custom security XML. The object is read, changed
                    // and serialized back into CustomSecurity.
                    var customSecurity = u.UserSecurity.GetCustomSecurityObject();
                    customSecurity.OfflineMode = this.CurrentOfflineMode;
                    u.UserSecurity.CustomSecurity = customSecurity.ToXml();
                    this.AddToChangedUsers(u);
                }

                // Only users whose server user type is assumed take the override; the others keep
                // their type even with the box ticked.
                if (this.chkOverrideAuthenticationType.Active && u.UserSecurity.IsServerUserTypeAssumed)
                {
                    u.UserSecurity.ServerUserType = this.CurrentAuthenticationType;
                    this.AddToChangedUsers(u);
                }

                // Users with a null or empty account email are skipped, so their login email is
                // not cleared.
                if (this.chkCopyEmailToLoginEmail.Active && !string.IsNullOrEmpty(u.UserAccount.Email))
                {
                    u.UserSecurity.LoginEmail = u.UserAccount.Email;
                    this.AddToChangedUsers(u);
                }
            });
        }

        private void LoadSettings()
        {
            // The predicate matches only Disabled.
            this.cbOfflineMode.PopulateLocalized<OfflineMode>(value => value == OfflineMode.Disabled, new[] { OfflineMode.ReadOnly });

            var serverTypes = manager.SupportedServerUserTypes();
            // With no supported types the authentication combo stays empty, and
            // CurrentAuthenticationType returns Password.
            if (serverTypes.IsEmpty())
                return;

            // The predicate matches the first supported type.
            this.cbAuthenticationType.PopulateLocalizedFromList<ServerUserType>(serverTypes, value => value == serverTypes[0]);
        }

        private void SetControlStates()
        {
            // Authentication controls are shown only when user profiles are supported, and the
            // email-copy box only for Hub data sources.
            this.lblAuthenticationType.Visible = this.cbAuthenticationType.Visible = this.chkOverrideAuthenticationType.Visible = this.manager.IsUserProfileSupported;
            this.chkCopyEmailToLoginEmail.Visible = ConnectionManager.DataSource.DataSourceType == DataSourceType.Hub;

            // Each combo and its label can be edited only while its override box is ticked.
            this.cbOfflineMode.Sensitive = this.chkOverrideOfflineMode.Active;
            this.lblOfflineMode.Sensitive = this.chkOverrideOfflineMode.Active;
            this.lblAuthenticationType.Sensitive = this.chkOverrideAuthenticationType.Active;
            this.cbAuthenticationType.Sensitive = this.chkOverrideAuthenticationType.Active;
        }

        protected void OnToggle(object sender, System.EventArgs args)
        {
            this.SetControlStates();
        }

        protected void OnOk(object sender, System.EventArgs args)
        {
            // Save runs before the Ok response, so ChangedUsers is filled by the time the dialog
            // reports Ok.
            this.Save();
            this.Respond(ResponseType.Ok);
            this.Hide();
        }
    }
}
