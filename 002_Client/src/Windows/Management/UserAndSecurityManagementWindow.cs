/*
 * Management window that builds a stack of administration pages for users, roles, licenses and
 * security groups. Which pages appear depends on the current user's role rights, what the security
 * manager supports, whether the web UI covers that area, and the registration state. The
 * constructor only wires up the builder. Initialize must be called to add the pages and choose the
 * starting page; it returns false when an exception is handled by ErrorManager. Every page
 * receives the same ISecurityManager.
 */
using System;
using System.Linq;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Helpers;
using Client.Views.Management;
using Client.Views.Management.License;
using Client.Views.Management.Role;
using Client.Views.Management.User;
using SecurityManager = Daldevel.RemoteDesktopManager.Managers.SecurityManager;
using Stack = Gtk.Stack;

namespace Client.Windows.Management
{
    public class UserAndSecurityManagementWindow : BaseModalDialog
    {
        #region Constants

        /// <summary>
        /// Stack child names; Initialize adds pages under these names and selects the starting page
        /// by them.
        /// </summary>
        private const string USERS = "users";
        private const string SECURITY_GROUPS = "securityGroups";
        private const string VAULTS = "vaults";
        private const string ROLES = "roles";
        private const string LICENSES = "licenses";

        #endregion

        #region Fields

        [Builder.Object] private readonly Stack stack;

        private readonly SecurityManagementOpenMode mode;
        private ISecurityManager manager;

        #endregion

        #region Constructors

        public UserAndSecurityManagementWindow(SecurityManagementOpenMode mode) : this(mode, BuilderHelper.CreateBuilder())
        {
        }

        private UserAndSecurityManagementWindow(SecurityManagementOpenMode mode, Builder builder) : base(builder.GetRawOwnedObject("MainWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.mode = mode;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each access check needs both the role right and a data source whose web UI does not
        /// support that area; when IsWebUISupported is true, the page is left out.
        /// </summary>
        private bool HasLicenseAccess => SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.License) && !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Licenses);

        private bool HasRepositoryAccess => SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.Repository) && !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Repositories);

        private bool HasRoleAccess => SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.Role) && !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Roles);

        private bool HasSecurityGroupAccess => SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.SecurityGroup) && !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.SecurityGroups);

        private bool HasUserAccess => SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.User) && !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Users);

        /// <summary>
        /// A null availableModes allows every permitted page; otherwise a page also needs its mode
        /// in the array. Example: only Licenses passed with full rights and support adds just the
        /// licenses page.
        /// </summary>
        public bool Initialize(ISecurityManager securityManager, SecurityManagementOpenMode[] availableModes=null)
        {
            try
            {
                // Set before the support checks below, which read Manager; a null argument makes
                // the getter fall back to SecurityManager.DefaultManager.
                Manager = securityManager;

                // Server info is reset only for RDMS connection data sources.
                if (ConnectionManager.DataSource is RDMSConnectionDataSource)
                {
                    ConnectionManager.ResetServerInfo();
                }

                // The users, roles and security groups pages need an enterprise registration with
                // a subscription that has not expired; the licenses page does not check this.
                var highSecurityIsEnabled = !RegistrationManager.SubscriptionExpired && RegistrationManager.IsRegisteredEnterprise;

                if (HasUserAccess && highSecurityIsEnabled)
                {
                    if (availableModes == null || availableModes.Contains(SecurityManagementOpenMode.Users))
                        stack.AddTitled(new UsersView(Manager), USERS, UIResources.gbUsers);
                }

                // Roles also need either custom role support or Active Directory role support from
                // the manager.
                if (HasRoleAccess && (Manager.IsCustomRoleSupported || Manager.IsActiveDirectoryRoleSupported) && highSecurityIsEnabled)
                {
                    if (availableModes == null || availableModes.Contains(SecurityManagementOpenMode.Roles))
                        stack.AddTitled(new UserGroupsView(Manager), ROLES, UIResources.gbUserGroups);
                }

                if (Manager.IsLicensesSupported && HasLicenseAccess)
                {
                    if (availableModes == null || availableModes.Contains(SecurityManagementOpenMode.Licenses))
                        stack.AddTitled(new LicensesView(Manager), LICENSES, UIResources.lblLicenses);
                }

                // Security groups are only offered when the manager uses legacy security.
                if (HasSecurityGroupAccess && Manager.UseLegacySecurity && highSecurityIsEnabled)
                {
                    if (availableModes == null || availableModes.Contains(SecurityManagementOpenMode.SecurityGroups))
                        stack.AddTitled(new SecurityGroupsView(Manager), SECURITY_GROUPS, UIResources.gbSecurityGroups);
                }

                // Modes without a case here, such as Users, leave the stack on whatever child it
                // shows by default.
                switch (mode)
                {
                    case SecurityManagementOpenMode.SecurityGroups:
                        stack.SetVisibleChildFull(SECURITY_GROUPS, StackTransitionType.None);
                        break;

                    case SecurityManagementOpenMode.Roles:
                        stack.SetVisibleChildFull(ROLES, StackTransitionType.None);
                        break;

                    case SecurityManagementOpenMode.Licenses:
                        stack.SetVisibleChildFull(LICENSES, StackTransitionType.None);
                        break;
                }

                return true;
            }
            catch (Exception exception)
            {
                // When ErrorManager handles the exception, Initialize returns false; otherwise it
                // is rethrown with its original stack trace.
                if (!ErrorManager.HandleError(exception))
                {
                    throw;
                }
            }

            return false;
        }

        /// <summary>
        /// Lazily falls back to SecurityManager.DefaultManager while no manager is set, and caches
        /// that value in the field.
        /// </summary>
        private ISecurityManager Manager
        {
            get => manager ?? (manager = SecurityManager.DefaultManager);
            set => manager = value;
        }

        #endregion
    }
}
