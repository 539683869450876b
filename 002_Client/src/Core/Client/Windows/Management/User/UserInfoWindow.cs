/*
 * Tabbed dialog for editing one user, new or existing. It creates eight settings views but adds to
 * the stack only those supported by the security manager and the data source; the general and
 * advanced pages are always added. Like the role dialog, it registers with OptionChangeManager, so
 * an option change on one page reaches every other IOptionChangeAware page, and it unregisters on
 * Destroy. OK first validates the general page, then saves every page in stack order. The
 * password, login flags and group ids are read back from the views through properties.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Client.Helpers;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Interfaces;
using Gtk;

namespace Client.Windows.Management.User
{
    public class UserInfoWindow : BaseModalDialog, IOptionChangeDispatcher
    {
        /// <summary>
        /// Child names used when the pages are added to the stack.
        /// </summary>
        private const string GENERAL = "general";
        private const string USER_GROUPS = "userGroups";
        private const string PRIVILEGES = "privileges";
        private const string PERMISSIONS = "permissions";
        private const string VAULTS = "vaults";
        private const string APPLICATION_ACCESS = "applicationAccess";
        private const string ADVANCED = "advanced";
        private const string INFORMATION = "information";

        [Builder.Object]
        private readonly Stack stack;

        private readonly UserEntity user;
        /// <summary>
        /// All eight views are created whether or not their page is added.
        /// </summary>
        private Views.Management.User.UserGeneralSettingsView userGeneralSettingsView;
        private Views.Management.User.UserUserGroupsSettingsView userUserGroupsSettingsView;
        private Views.Management.User.UserPrivilegesSettingsView userPrivilegesSettingsView;
        private Views.Management.User.UserPermissionsSettingsView userPermissionsSettingsView;
        private Views.Management.User.UserVaultsSettingsView userVaultsSettingsView;
        private Views.Management.User.UserApplicationAccessSettingsView userApplicationAccessSettingsView;
        private Views.Management.User.UserAdvancedSettingsView userAdvancedSettingsView;
        private Views.Management.User.UserInformationSettingsView userInformationSettingsView;

        /// <summary>
        /// Readiness is signalled only after the private constructor has registered the dispatcher
        /// and filled the stack, so forwarded changes can reach every page.
        /// </summary>
        public UserInfoWindow(UserEntity user, bool isNew, IEnumerable<Guid> userGroupInfos, ISecurityManager securityManager) : this(user, isNew, userGroupInfos, securityManager, BuilderHelper.CreateBuilder())
        {
            OptionChangeManager.SignalDispatcherReady(this);
        }

        private UserInfoWindow(UserEntity user, bool isNew, IEnumerable<Guid> userGroupInfos, ISecurityManager securityManager, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            OptionChangeManager.RegisterDispatcher(this);

            this.user = user;
            // isNew is passed only to the general and advanced views.
            this.userGeneralSettingsView = new Views.Management.User.UserGeneralSettingsView(user, securityManager, isNew);
            this.userUserGroupsSettingsView = new Views.Management.User.UserUserGroupsSettingsView(user, securityManager);
            this.userPrivilegesSettingsView = new Views.Management.User.UserPrivilegesSettingsView(user);
            this.userPermissionsSettingsView = new Views.Management.User.UserPermissionsSettingsView(user, securityManager, userGroupInfos);
            this.userVaultsSettingsView = new Views.Management.User.UserVaultsSettingsView(user, securityManager);
            this.userApplicationAccessSettingsView = new Views.Management.User.UserApplicationAccessSettingsView(user, securityManager);
            this.userAdvancedSettingsView = new Views.Management.User.UserAdvancedSettingsView(user, securityManager, isNew);
            this.userInformationSettingsView = new Views.Management.User.UserInformationSettingsView(user, securityManager);
            
            
            this.stack.AddTitled(this.userGeneralSettingsView, GENERAL, Daldevel.RemoteDesktopManager.Properties.UIResources.gbGeneral);
            
            // The user groups page needs Active Directory roles or custom roles.
            if (securityManager.IsActiveDirectoryRoleSupported || securityManager.IsCustomRoleSupported)
            {
                this.stack.AddTitled(this.userUserGroupsSettingsView, USER_GROUPS, Daldevel.RemoteDesktopManager.Properties.UIResources.gbUserGroups);
            }

            // Under legacy security both the privileges and permissions pages are added; the
            // permissions page is titled as security groups.
            if (ConnectionManager.DataSourceSettings.UseLegacySecurity)
            {
                this.stack.AddTitled(this.userPrivilegesSettingsView, PRIVILEGES, Daldevel.RemoteDesktopManager.Properties.UIResources.gbPrivileges);
                this.stack.AddTitled(this.userPermissionsSettingsView, PERMISSIONS, Daldevel.RemoteDesktopManager.Properties.UIResources.gbSecurityGroups);
            }
            if (securityManager.IsRepositorySupported)
            {
                this.stack.AddTitled(this.userVaultsSettingsView, VAULTS, Daldevel.RemoteDesktopManager.Properties.UIResources.gbRepositories);
            }
            // Shown when the manager supports application access. Without that support, it is
            // still shown for non-administrator users when the data source supports time-based
            // access.
            if (securityManager.IsApplicationAccessSupported || (!user.UserSecurity.IsAdministrator && ConnectionManager.DataSource.SupportUserTimeBasedAccess))
            {
                this.stack.AddTitled(this.userApplicationAccessSettingsView, APPLICATION_ACCESS, Daldevel.RemoteDesktopManager.Properties.UIResources.gbApplicationAccess);
            }
            // The advanced page is always added, titled as settings.
            this.stack.AddTitled(this.userAdvancedSettingsView, ADVANCED, Daldevel.RemoteDesktopManager.Properties.UIResources.gbSettings);
            if (securityManager.IsUserProfileSupported)
            {
                this.stack.AddTitled(this.userInformationSettingsView, INFORMATION, Daldevel.RemoteDesktopManager.Properties.UIResources.gbInformation);
            }
        }

        /// <summary>
        /// These pass through values held by the general view.
        /// </summary>
        public bool CreateSQLServerLogin => this.userGeneralSettingsView.CreateSQLServerLogin;

        public bool IntegratedSecurity => this.userGeneralSettingsView.IntegratedSecurity;

        public bool IsReady { get; set; }

        public string Password => this.userGeneralSettingsView.Password;

        /// <summary>
        /// Read from the permissions view even when that page is not in the stack.
        /// </summary>
        public Guid[] UserGroupInfos => this.userPermissionsSettingsView.UserGroupInfos;

        /// <summary>
        /// The base window is destroyed first, then the dispatcher is unregistered.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            OptionChangeManager.UnregisterDispatcher(this);
        }

        /// <summary>
        /// The sender is skipped, so a page is not told about its own change. Non-aware children
        /// are passed over.
        /// </summary>
        public void DispatchSignal(object sender, string optionName, object option)
        {
            foreach (var widget in this.stack.Children)
            {
                if (widget == sender)
                    continue;

                if (widget is IOptionChangeAware onOptionChangedEventHandler)
                {
                    onOptionChangedEventHandler.OptionChanged(optionName, option);
                }
            }
        }

        protected void OnOk(object sender, EventArgs args)
        {
            // If the general page fails validation, no page is saved and the dialog stays open.
            if (!userGeneralSettingsView.ValidateData())
                return;

            foreach (var stackChild in this.stack.Children)
            {
                // A child that is not an ISettingPage, or whose Save returns false, stops OK.
                // Pages saved before it stay saved.
                if ((stackChild as ISettingPage)?.Save() != true)
                    return;
            }

            // Respond and Hide run only when every page has saved.
            this.Respond(ResponseType.Ok);
            this.Hide();
        }
    }
}
