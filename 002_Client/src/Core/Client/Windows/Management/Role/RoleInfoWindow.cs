/*
 * Tabbed dialog for editing a role. It builds five settings views but adds to the stack only those
 * whose feature applies: legacy security, repository support, or a TeamPass role. It registers
 * itself with OptionChangeManager as a dispatcher, so an option changed on one page is forwarded
 * to every other page that implements IOptionChangeAware. Destroy unregisters it. OK saves the
 * pages in stack order and stops at the first page that does not save.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using Client.Helpers;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Client.Interfaces;
using Gtk;

namespace Client.Windows.Management.Role
{
    public class RoleInfoWindow : BaseModalDialog, IOptionChangeDispatcher
    {
        /// <summary>
        /// Child names used when the pages are added to the stack.
        /// </summary>
        private const string GENERAL = "general";
        private const string PRIVILEGES = "privileges";
        private const string SECURITY_GROUPS = "securityGroups";
        private const string VAULTS = "vaults";
        private const string USERS = "users";

        [Builder.Object]
        private readonly Stack stack;

        private readonly RoleEntity role;

        /// <summary>
        /// All five views are created even when the stack does not show them.
        /// </summary>
        private Client.Views.Management.Role.RoleGeneralSettingsView roleGeneralSettingsView;
        private Client.Views.Management.Role.RolePrivilegesSettingsView rolePrivilegesSettingsView;
        private Client.Views.Management.Role.RolePermissionsSettingsView roleSecurityGroupsSettingsView;
        private Client.Views.Management.Role.RoleVaultsSettingsView roleVaultsSettingsView;
        private Client.Views.Management.Role.RoleUsersSettingsView roleUsersSettingsView;

        /// <summary>
        /// The parameter named user is the RoleEntity being edited. Readiness is signalled only
        /// after the private constructor has registered the dispatcher and added all pages.
        /// </summary>
        public RoleInfoWindow(RoleEntity user, IEnumerable<Guid> userGroupInfos, Daldevel.RemoteDesktopManager.Managers.ISecurityManager securityManager) : this(user, userGroupInfos, securityManager, BuilderHelper.CreateBuilder())
        {
            OptionChangeManager.SignalDispatcherReady(this);
        }

        private RoleInfoWindow(RoleEntity role, IEnumerable<Guid> userGroupInfos, Daldevel.RemoteDesktopManager.Managers.ISecurityManager manager, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            OptionChangeManager.RegisterDispatcher(this);
            this.role = role;
            this.Manager = manager;
            this.roleGeneralSettingsView = new Client.Views.Management.Role.RoleGeneralSettingsView(role, manager);
            this.rolePrivilegesSettingsView = new Client.Views.Management.Role.RolePrivilegesSettingsView(role);
            this.roleSecurityGroupsSettingsView = new Views.Management.Role.RolePermissionsSettingsView(role, manager, userGroupInfos.ToArray());
            this.roleVaultsSettingsView = new Views.Management.Role.RoleVaultsSettingsView(role, manager);
            this.roleUsersSettingsView = new Views.Management.Role.RoleUsersSettingsView(role, manager);

            this.stack.AddTitled(this.roleGeneralSettingsView, GENERAL, Daldevel.RemoteDesktopManager.Properties.UIResources.gbGeneral);
            // The privileges and security group pages exist only under legacy security.
            if (ConnectionManager.DataSourceSettings.UseLegacySecurity)
            {
                this.stack.AddTitled(this.rolePrivilegesSettingsView, PRIVILEGES, Daldevel.RemoteDesktopManager.Properties.UIResources.gbPrivileges);
                this.stack.AddTitled(this.roleSecurityGroupsSettingsView, SECURITY_GROUPS, Daldevel.RemoteDesktopManager.Properties.UIResources.gbSecurityGroups);
            }

            if (manager.IsRepositorySupported)
            {
                this.stack.AddTitled(this.roleVaultsSettingsView, VAULTS, Daldevel.RemoteDesktopManager.Properties.UIResources.gbVault);
            }

            // The users page is shown only for TeamPass roles.
            if (role.RoleType == RoleType.TeamPass)
            {
                this.stack.AddTitled(this.roleUsersSettingsView, USERS, Daldevel.RemoteDesktopManager.Properties.UIResources.gbUsers);
            }
        }

        public ISecurityManager Manager { get; set; }

        public bool IsReady { get; set; }

        /// <summary>
        /// Read from the security groups view whether or not that page was added to the stack.
        /// </summary>
        public Guid[] UserGroupInfos => this.roleSecurityGroupsSettingsView.UserGroupInfos;

        /// <summary>
        /// The base window is destroyed first, then the dispatcher is unregistered.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            OptionChangeManager.UnregisterDispatcher(this);
        }

        /// <summary>
        /// The sender is skipped, so a page is not told about its own change. Children that do not
        /// implement IOptionChangeAware are passed over.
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
            foreach (var stackChild in this.stack.Children)
            {
                // A child that is not an ISettingPage yields null, which is not true, so it also
                // stops OK. Pages saved before the failing one stay saved, and the dialog remains
                // open with no response.
                if ((stackChild as ISettingPage)?.Save() != true)
                    return;
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
    }
}
