/*
 * Works out what the current user may see and do with connection entries and with data-source-wide
 * features, from per-entry overrides, role lists and group inheritance. Most per-entry checks go
 * through HasAccess, which grants access for private entries and administrators, returns a
 * per-right default when role security is unsupported, and otherwise resolves the entry's own
 * override or walks its inherited groups until one decides. CanView has its own path over the view
 * override, and FilterSecurity applies it to whole arrays. GetInheritedAccessInfo follows the same
 * walk as HasAccess but returns a display value naming where the permission comes from. No state
 * is kept here: the data source, root connection, current user and roles are read from other
 * static managers on each call.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SecurityRoleManager
    {
        /// <summary>
        /// Separator inside role entries: only the text before its first occurrence is compared to
        /// the user name in UserHasRole and shown by FormatRoles, e.g. "Ops|u42" is treated as
        /// "Ops".
        /// </summary>
        public const string UserSuffix = "|u";

        /// <summary>
        /// False when there is no root connection; otherwise the root's own view check with a
        /// default of true. FilterSecurity reads it once and passes it as defaultRootCanView for
        /// every entry.
        /// </summary>
        public static bool CanViewRootDefault
        {
            get
            {
                return RootConnectionManager.HasRootConnection && SecurityRoleManager.CanView(RootConnectionManager.RootConnection, true);
            }
        }

        /// <summary>
        /// Needs a data source. Role security counts as supported when roles are supported, or when
        /// a Hub data source supports user security. When this is false, most Can* checks return
        /// true and HasAccess falls back to GetDefaultValue.
        /// </summary>
        public static bool IsSupported
        {
            get
            {
                if (ConnectionManager.DataSource == null)
                {
                    return false;
                }

                return ConnectionManager.DataSource.Security.IsRoleSupported || (ConnectionManager.DataSource.DataSourceType == DataSourceType.Hub && ConnectionManager.DataSource.Security.IsUserSupported);
            }
        }

        /// <summary>
        /// A null entry is refused here, before HasAccess, which would otherwise fall back to
        /// private-source and default rules. Without role security, adding is always allowed.
        /// </summary>
        public static bool CanAdd(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            return !SecurityRoleManager.IsSupported || SecurityRoleManager.HasAccess(connection, SecurityRoleRight.AddConnection);
        }

        /// <summary>
        /// Resolves the group by name through the data source engine; if the lookup gives null,
        /// CanAdd returns false.
        /// </summary>
        public static bool CanAddInGroup(string group)
        {
            return SecurityRoleManager.CanAdd(EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(group, false));
        }

        public static bool CanDelete(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            return !SecurityRoleManager.IsSupported || SecurityRoleManager.HasAccess(connection, SecurityRoleRight.DeleteConnection);
        }

        public static bool CanDeleteInGroup(string group)
        {
            return SecurityRoleManager.CanDelete(EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(group, false));
        }

        /// <summary>
        /// Same order as CanAdd: null is refused, unsupported security allows, otherwise the
        /// ModifyConnection right decides.
        /// </summary>
        public static bool CanEdit(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            if (!SecurityRoleManager.IsSupported)
            {
                return true;
            }

            return SecurityRoleManager.HasAccess(connection, SecurityRoleRight.ModifyConnection);
        }

        /// <summary>
        /// No null or support check here; HasAccess handles both, so a null entry depends on
        /// whether the current data source is private and then on the right's default.
        /// </summary>
        public static bool CanEditInformation(Connection connection)
        {
            return SecurityRoleManager.HasAccess(connection, SecurityRoleRight.ModifyConnectionInformation);
        }

        public static bool CanEditInGroup(string group)
        {
            return SecurityRoleManager.CanEdit(EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(group, false));
        }

        /// <summary>
        /// ModifyType defaults to false, so without role security this is true only for
        /// administrators or private entries.
        /// </summary>
        public static bool CanEditSecurity(Connection connection)
        {
            return SecurityRoleManager.HasAccess(connection, SecurityRoleRight.ModifyType);
        }

        public static bool CanExecute(Connection connection, bool askForTemporaryAccess = false)
        {
            if (connection == null)
            {
                return false;
            }

            return !SecurityRoleManager.IsSupported || SecurityRoleManager.HasAccess(connection, SecurityRoleRight.ExecuteConnection);
        }

        /// <summary>
        /// Every entry must pass the ExecuteConnection right; an empty array passes because All is
        /// true on no elements.
        /// </summary>
        public static bool CanExecute(Connection[] connections, bool askForTemporaryAccess = false)
        {
            if (connections == null)
            {
                return false;
            }

            if (SecurityRoleManager.IsSupported)
            {
                return connections.All(connection => SecurityRoleManager.HasAccess(connection, SecurityRoleRight.ExecuteConnection));
            }

            return true;
        }

        public static bool CanExecuteInventoryReport(Connection connection)
        {
            return SecurityRoleManager.HasAccess(connection, SecurityRoleRight.ExecuteInventoryReport);
        }

        public static bool CanExecuteRemoteTools(Connection connection)
        {
            return SecurityRoleManager.HasAccess(connection, SecurityRoleRight.ExecuteRemoteTools);
        }

        /// <summary>
        /// Checks run in order and the first match wins: null is hidden, administrators and private
        /// entries see everything, unsupported security shows everything, then the whole-entry
        /// RoleOverride, then the view-specific override.
        /// </summary>
        public static bool CanView(Connection connection, bool defaultRootCanView = true)
        {
            if (connection == null)
            {
                return false;
            }

            if (SecurityManager.IsAdministrator || connection.IsPrivate)
            {
                return true;
            }

            if (!SecurityRoleManager.IsSupported)
            {
                return true;
            }

            // An explicit Allow or Deny on the entry beats any view setting; any other value
            // continues to ViewOverride.
            switch (connection.Security.RoleOverride)
            {
                case SecurityRoleOverride.Allow:
                    {
                        return true;
                    }
                case SecurityRoleOverride.Deny:
                    {
                        return false;
                    }
                default:
                    {
                        switch (connection.Security.ViewOverride)
                        {
                            case SecurityRoleOverride.Inherited:
                            case SecurityRoleOverride.Override:
                                {
                                    // Only top-level entries take their answer from system
                                    // settings or the root default. A group counts as top-level
                                    // when its parent group is empty. A non-group entry counts
                                    // when its GroupMain is empty.
                                    if (connection.ConnectionType == ConnectionType.Group)
                                    {
                                        if (string.IsNullOrEmpty(GroupConnectionTypeManager.GetParentGroup(connection.GroupMain)))
                                        {
                                            // Data sources without system-settings permissions use
                                            // defaultRootCanView directly.
                                            return ConnectionManager.DataSource?.IsSystemSettingsPermissionsSupported == true ? SecurityRoleManager.VerifyConnectionAccessFromSystemSettings(SecurityRoleRight.View, defaultRootCanView) : defaultRootCanView;
                                        }
                                    }
                                    else if (string.IsNullOrEmpty(connection.GroupMain))
                                    {
                                        return SecurityRoleManager.VerifyConnectionAccessFromSystemSettings(SecurityRoleRight.View, defaultRootCanView);
                                    }

                                    // Nested entries with inherited view rights are visible here;
                                    // hiding them under hidden groups is done separately in
                                    // FilterSecurity.
                                    return true;
                                }
                            case SecurityRoleOverride.Role:
                                // The entry's own view roles are matched against the current user
                                // name, user id and roles.
                                return SecurityRoleManager.UserHasRole(connection.Security.ViewRoles, SecurityManager.UserInfoIDValue, SecurityManager.CurrentLoggedUserName);

                            case SecurityRoleOverride.Deny:
                                return false;

                            case SecurityRoleOverride.Allow:
                                return true;
                        }

                        break;
                    }
                    
            }

            // Reached for ViewOverride values not handled above, which are treated as visible.
            return true;
        }

        public static bool CanViewConnectionHistory(Connection connection)
        {
            return SecurityRoleManager.HasAccess(connection, SecurityRoleRight.ViewConnectionHistory);
        }

        public static bool CanViewPassword(Connection connection)
        {
            return SecurityRoleManager.HasAccess(connection, SecurityRoleRight.ViewPassword);
        }

        public static bool CanViewPasswordHistory(Connection connection)
        {
            if (connection != null && connection.IsPrivate)
            {
                return true;
            }

            return SecurityRoleManager.HasAccess(connection, SecurityRoleRight.ViewPasswordHistory);
        }

        /// <summary>
        /// Null or empty input gives a new empty array. Administrators and unsupported security get
        /// only the cache-ignore filtering; everyone else also gets two passes that remove entries
        /// they cannot view.
        /// </summary>
        public static Connection[] FilterSecurity(Connection[] connectionList)
        {
            if (ArrayUtils.IsNullOrEmpty(connectionList))
            {
                return new Connection[] { };
            }

            var oldResultCount = connectionList.Length;
            Connection[] filteredArray;
            if (!SecurityRoleManager.IsSupported || SecurityManager.IsAdministrator)
            {
                filteredArray = ToFilteredArray(connectionList);
            }
            else
            {
                // The passes work on a list copy so the input array is left unchanged and the
                // first loop can enumerate it while the list shrinks.
                var result = connectionList.ToList();
                var canViewRootDefault = SecurityRoleManager.CanViewRootDefault;
                foreach (var connection in connectionList)
                {
                    // Templates and groups whose view override is Override are skipped here. For
                    // any other hidden group, its contents are removed from the list.
                    if (connection.ConnectionType == ConnectionType.Group && !connection.IsTemplate && connection.Security.ViewOverride != SecurityRoleOverride.Override && !SecurityRoleManager.CanView(connection, canViewRootDefault))
                    {
                        ConnectionManager.RemoveConnectionsInGroup(connection, result, false);
                    }
                }

                // Walks backwards so RemoveAt does not shift entries that are still to be checked.
                // Groups and online password vaults are kept in this pass; other entries stay only
                // if CanView allows them.
                for (var i = result.Count - 1; i > -1; i--)
                {
                    var child = result[i];
                    if (child.ConnectionType != ConnectionType.Group
                        && child.ConnectionType != ConnectionType.OnlinePasswordVault
                        && !SecurityRoleManager.CanView(child, canViewRootDefault))
                    {
                        result.RemoveAt(i);
                    }
                }

                filteredArray = ToFilteredArray(result.ToArray());
            }

            if (ProfileManager.IsProfilerLevel(ProfilerLevel.Core))
            {
                int newResultCount = filteredArray.Length;

                // Counts of 1 in and 1 out are not logged; e.g. 5 in and 3 out is logged as "[5]
                // => [3]".
                if (oldResultCount != 1 || newResultCount != 1)
                {
                    ProfileManager.LogDebug(DebugStopwatchManager.IndentMessage(string.Format("SecurityRoleManager.FilterSecurity([{0}]) => [{1}]", oldResultCount, newResultCount)), ProfilerLevel.Core);
                }
            }

            return filteredArray;
        }

        /// <summary>
        /// Empty or null roles return a prompt, which depends on whether roles or only users are
        /// supported. Otherwise a copy is trimmed at the user suffix and joined, e.g. ["Ops|u7",
        /// "Admins"] gives "Ops, Admins"; the input array is not modified.
        /// </summary>
        public static string FormatRoles(string[] roles)
        {
            if (ArrayUtils.IsNullOrEmpty(roles))
            {
                return ConnectionManager.DataSource.Security.IsRoleSupported ? MsgResources.SelectRolesOrUsers : MsgResources.SelectUsers;
            }

            var strRoles = roles.ToArray();
            for (var i = 0; i < roles.Length; ++i)
            {
                strRoles[i] = strRoles[i].Split(new[] { SecurityRoleManager.UserSuffix }, StringSplitOptions.None)[0];
            }

            return StringUtils.Concat(strRoles, ", ");
        }

        /// <summary>
        /// Reads only the data source settings for the right and labels the result as coming from
        /// the data source. Inherited and other values show allowed or disallowed from the right's
        /// default.
        /// </summary>
        public static InheritedRoleInfo GetDataSourcePermissionAccessInfo(SecurityRoleDataSourceRight right)
        {
            if (!SecurityRoleManager.IsSupported)
            {
                return InheritedRoleInfo.Empty;
            }
            var permissions = SecurityRoleManager.GetPermissions(ConnectionManager.DataSourceSettings, right);
            switch (permissions.Override)
            {
                case SecurityRoleOverride.Role:
                    return new InheritedRoleInfo(SecurityRoleManager.FormatRoles(permissions.Roles), BusinessResources.SecurityRoleOverride_DataSource);

                case SecurityRoleOverride.Allow:
                    return new InheritedRoleInfo(SecurityRoleOverride.Allow, BusinessResources.SecurityRoleOverride_DataSource);
                    
                case SecurityRoleOverride.Deny:
                    return new InheritedRoleInfo(SecurityRoleOverride.Deny, BusinessResources.SecurityRoleOverride_DataSource);
                default:
                    return SecurityRoleManager.GetDefaultValue(right) ? new InheritedRoleInfo(BusinessResources.SecurityRoleOverride_Allowed, BusinessResources.SecurityRoleOverride_DataSource) : new InheritedRoleInfo(BusinessResources.SecurityRoleOverride_Disallowed, BusinessResources.SecurityRoleOverride_DataSource);
            }
        }

        /// <summary>
        /// Viewing and managing users, roles and generic credentials default to allowed. Global
        /// logs, export and import need both the matching custom-security flag and legacy security.
        /// Every other right defaults to denied.
        /// </summary>
        public static bool GetDefaultValue(SecurityRoleDataSourceRight right)
        {
            switch (right)
            {
                case SecurityRoleDataSourceRight.ViewUsers:
                case SecurityRoleDataSourceRight.ManageRoles:
                case SecurityRoleDataSourceRight.ManageUsers:
                case SecurityRoleDataSourceRight.ViewRoles:
                case SecurityRoleDataSourceRight.ViewGenericCredentials:
                case SecurityRoleDataSourceRight.ManageGenericCredentials:
                    return true;

                case SecurityRoleDataSourceRight.ViewGlobalLogs:
                    return SecurityManager.CustomSecurity.CanViewGlobalLogs && ConnectionManager.DataSourceSettings.UseLegacySecurity;

                case SecurityRoleDataSourceRight.ExportPermissions:
                    return SecurityManager.CustomSecurity.CanExport && ConnectionManager.DataSourceSettings.UseLegacySecurity;

                case SecurityRoleDataSourceRight.ImportPermissions:
                    return SecurityManager.CustomSecurity.CanImport && ConnectionManager.DataSourceSettings.UseLegacySecurity;
            }

            return false;
        }

        /// <summary>
        /// Password, password history, connection history and ModifyType default to denied; every
        /// other entry right defaults to allowed.
        /// </summary>
        public static bool GetDefaultValue(SecurityRoleRight right)
        {
            switch (right)
            {
                case SecurityRoleRight.ViewPassword:
                case SecurityRoleRight.ModifyType:
                case SecurityRoleRight.ViewPasswordHistory:
                case SecurityRoleRight.ViewConnectionHistory:
                    return false;
                   
            }

            return true;
        }

        /// <summary>
        /// Returns Empty when role security is unsupported or the entry is null. An own Role, Allow
        /// or Deny is reported with an empty source name. Inherited or Override walks the inherited
        /// groups to name the deciding ancestor.
        /// </summary>
        public static InheritedRoleInfo GetInheritedAccessInfo(Connection connection, SecurityRoleRight right, bool isNewEntry = false)
        {
            if (!SecurityRoleManager.IsSupported)
            {
                return InheritedRoleInfo.Empty;
            }
            if (connection == null)
            {
                return InheritedRoleInfo.Empty;
            }
            var permissions = SecurityRoleManager.GetPermissions(connection, right);

            switch (permissions.Override)
            {
                case SecurityRoleOverride.Inherited:
                case SecurityRoleOverride.Override:
                    {
                        var inheritedGroups = GroupConnectionTypeManager.GetInheritedGroups(connection, true);

                        var count = inheritedGroups.Length;
                        // For an existing group the last element of the inherited list is left
                        // out, so the walk starts one step further along; new entries keep the
                        // whole list. E.g. 3 groups for an existing group visits indices 1 then 0.
                        if (connection.ConnectionType == ConnectionType.Group && !isNewEntry)
                        {
                            count -= 1;
                        }
                        // The first ancestor with Allow, Deny or Role decides and is named in the
                        // result. An inheriting online password vault redirects to the
                        // system-settings vault permission when the data source supports it.
                        for (var i = count - 1; i > -1; i--)
                        {
                            var inheritedConnection = inheritedGroups[i];
                            if (inheritedConnection != null)
                            {
                                var ancestorPermissions = SecurityRoleManager.GetPermissions(inheritedConnection, right);
                                switch (ancestorPermissions.Override)
                                {
                                    case SecurityRoleOverride.Override:
                                    case SecurityRoleOverride.Inherited:
                                        if (inheritedConnection.ConnectionType != ConnectionType.OnlinePasswordVault
                                            || ConnectionManager.DataSource?.IsSystemSettingsPermissionsSupported == false)
                                        {
                                            continue;
                                        }

                                        return SecurityRoleManager.GetSystemSettingsInheritedRoleInfo(right);
                                    case SecurityRoleOverride.Allow:
                                        return new InheritedRoleInfo(SecurityRoleOverride.Allow, inheritedConnection.Name);
                                    case SecurityRoleOverride.Deny:
                                        return new InheritedRoleInfo(SecurityRoleOverride.Deny, inheritedConnection.Name);
                                    case SecurityRoleOverride.Role:
                                        return new InheritedRoleInfo(SecurityRoleManager.FormatRoles(ancestorPermissions.Roles), inheritedConnection.Name);
                                    default:
                                        continue;
                                }
                            }
                        }

                        // When no ancestor decides, the right's default is shown, attributed to
                        // system settings if the data source supports them, otherwise to the root.
                        return SecurityRoleManager.GetDefaultValue(right) ? new InheritedRoleInfo(BusinessResources.SecurityRoleOverride_Allowed, ConnectionManager.DataSource?.IsSystemSettingsPermissionsSupported ?? false ? UIResources.lblSystemSettings : BusinessResources.ConnectionType_Root) : new InheritedRoleInfo(BusinessResources.SecurityRoleOverride_Disallowed, ConnectionManager.DataSource?.IsSystemSettingsPermissionsSupported ?? false ? UIResources.lblSystemSettings : BusinessResources.ConnectionType_Root);
                    }
                case SecurityRoleOverride.Role:
                    return new InheritedRoleInfo(SecurityRoleManager.FormatRoles(permissions.Roles), string.Empty);

                case SecurityRoleOverride.Allow:
                    return new InheritedRoleInfo(SecurityRoleOverride.Allow, string.Empty);

                case SecurityRoleOverride.Deny:
                    return new InheritedRoleInfo(SecurityRoleOverride.Deny, string.Empty);
            }

            return InheritedRoleInfo.Empty;
        }

        /// <summary>
        /// A null entry gives null. With a Role override the entry stores permissions per right.
        /// Any other override applies to every right, so it is wrapped in a new info carrying only
        /// that override.
        /// </summary>
        public static PermissionSecurityRoleInfo GetPermissions(Connection connection, SecurityRoleRight right)
        {
            if (connection == null)
            {
                return null;
            }
            if (connection.Security.RoleOverride == SecurityRoleOverride.Role)
            {
                return connection.Security.GetPermissions(right);
            }

            return new PermissionSecurityRoleInfo(right) { Override = connection.Security.RoleOverride };
        }

        /// <summary>
        /// On a private data source, export and import are always allowed. Administrators get
        /// everything. Without role security or a root connection the default applies.
        /// </summary>
        public static bool HasAccess(SecurityRoleDataSourceRight right)
        {
            if (PrivateConnectionManager.IsCurrent && (right == SecurityRoleDataSourceRight.ExportPermissions || right == SecurityRoleDataSourceRight.ImportPermissions))
            {
                return true;
            }

            if (SecurityManager.IsAdministrator)
            {
                return true;
            }

            var defaultValue = SecurityRoleManager.GetDefaultValue(right);

            if (!SecurityRoleManager.IsSupported || !RootConnectionManager.HasRootConnection)
            {
                return defaultValue;
            }

            // Data source settings are read first; if they inherit, the root connection's own
            // permissions for the right are used instead.
            var permissions = SecurityRoleManager.GetPermissions(ConnectionManager.DataSourceSettings, right);
            if (permissions.Override == SecurityRoleOverride.Inherited)
            {
                permissions = SecurityRoleManager.GetPermissions(RootConnectionManager.RootConnection.Root, right);
            }

            switch (permissions.Override)
            {
                case SecurityRoleOverride.Role:
                    return SecurityRoleManager.UserHasRole(permissions.Roles, SecurityManager.UserInfoIDValue, SecurityManager.CurrentLoggedUserName);
                case SecurityRoleOverride.Allow:
                    return true;
                case SecurityRoleOverride.Deny:
                    return false;
                case SecurityRoleOverride.Inherited:
                    return defaultValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// For a null entry, private mode depends on whether the current data source is private.
        /// Administrators are allowed next, then the default is returned if security is unsupported
        /// or the entry is null.
        /// </summary>
        public static bool HasAccess(Connection connection, SecurityRoleRight right)
        {
            if (connection?.IsPrivate ?? PrivateConnectionManager.IsCurrent)
            {
                return true;
            }

            if (SecurityManager.IsAdministrator)
            {
                return true;
            }

            var defaultValue = SecurityRoleManager.GetDefaultValue(right);
            if (!SecurityRoleManager.IsSupported)
            {
                return defaultValue;
            }
            if (connection == null)
            {
                return defaultValue;
            }

            var permissions = SecurityRoleManager.GetPermissions(connection, right);

            switch (permissions.Override)
            {
                case SecurityRoleOverride.Inherited:
                case SecurityRoleOverride.Override:
                    {
                        // Ancestors are visited from the last element to the first, and the first
                        // decisive one wins. E.g. groups [A: Deny, B: Inherited]: B is skipped, A
                        // denies, result false.
                        var inheritedGroups = GroupConnectionTypeManager.GetInheritedGroups(connection, true);

                        for (var i = inheritedGroups.Length - 1; i > -1; i--)
                        {
                            var inheritedConnection = inheritedGroups[i];
                            if (inheritedConnection != null)
                            {
                                var ancestorPermissions = SecurityRoleManager.GetPermissions(inheritedConnection, right);

                                switch (ancestorPermissions.Override)
                                {
                                    case SecurityRoleOverride.Override:
                                    case SecurityRoleOverride.Inherited:
                                        // An inheriting online password vault stops the walk and
                                        // defers to the system-settings vault permission when
                                        // supported; other inheriting ancestors are skipped.
                                        if (inheritedConnection.ConnectionType != ConnectionType.OnlinePasswordVault
                                            || ConnectionManager.DataSource?.IsSystemSettingsPermissionsSupported == false)
                                        {
                                            continue;
                                        }

                                        return SecurityRoleManager.VerifyConnectionAccessFromSystemSettings(right, SecurityRoleManager.GetDefaultValue(right));
                                    case SecurityRoleOverride.Allow:
                                        return true;
                                    case SecurityRoleOverride.Role:
                                        return SecurityRoleManager.UserHasRole(ancestorPermissions.Roles, SecurityManager.UserInfoIDValue, SecurityManager.CurrentLoggedUserName);
                                    case SecurityRoleOverride.Deny:
                                        return false;
                                    default:
                                        continue;
                                }
                            }
                        }
                        // No ancestor decided, so the right's default applies.
                        return defaultValue;
                    }

                case SecurityRoleOverride.Role:
                    return SecurityRoleManager.UserHasRole(permissions.Roles, SecurityManager.UserInfoIDValue, SecurityManager.CurrentLoggedUserName);

                case SecurityRoleOverride.Allow:
                    return true;

                case SecurityRoleOverride.Deny:
                    return false;
            }

            return defaultValue;
        }

        /// <summary>
        /// An entry matches when the text before the user suffix equals the user name ignoring
        /// case, e.g. "OPS|u3" matches "ops". It also matches when the whole entry equals the user
        /// id or is one of the current roles. No entries means false.
        /// </summary>
        public static bool UserHasRole(string[] roles, string userInfoID, string userName)
        {
            foreach (var role in roles)
            {
                var arr = role.Split(new[] { SecurityRoleManager.UserSuffix }, StringSplitOptions.None);
                if (string.Compare(arr[0], userName, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return true;
                }

                if (role == userInfoID || SecurityManager.CurrentRoles.Contains(role))
                {
                    return true;
                }
            }

            return false;
        }

        private static PermissionDataSourceSecurityRoleInfo GetPermissions(DataSourceSettings dataSourceSettings, SecurityRoleDataSourceRight right)
        {
            return dataSourceSettings.GetPermissions(right);
        }

        private static PermissionDataSourceSecurityRoleInfo GetPermissions(RootConnection connection, SecurityRoleDataSourceRight right)
        {
            return connection.GetPermissions(right);
        }

        /// <summary>
        /// Override and Inherited fall through to the right's default, labelled as system settings
        /// like every other outcome here.
        /// </summary>
        private static InheritedRoleInfo GetSystemSettingsInheritedRoleInfo(SecurityRoleRight right)
        {
            var permissions = ConnectionManager.DataSourceSettings.GetVaultPermissions(right);
            switch (permissions.Override)
            {
                case SecurityRoleOverride.Override:
                    break;
                case SecurityRoleOverride.Inherited:
                    break;
                case SecurityRoleOverride.Allow:
                    return new InheritedRoleInfo(SecurityRoleOverride.Allow, UIResources.lblSystemSettings);
                case SecurityRoleOverride.Deny:
                    return new InheritedRoleInfo(SecurityRoleOverride.Deny, UIResources.lblSystemSettings);
                case SecurityRoleOverride.Role:
                    return new InheritedRoleInfo(SecurityRoleManager.FormatRoles(permissions.Roles), UIResources.lblSystemSettings);
            }

            return SecurityRoleManager.GetDefaultValue(right) ? new InheritedRoleInfo(BusinessResources.SecurityRoleOverride_Allowed, UIResources.lblSystemSettings) : new InheritedRoleInfo(BusinessResources.SecurityRoleOverride_Disallowed, UIResources.lblSystemSettings);
        }

        /// <summary>
        /// Always returns a new array without entries whose cache action is Ignore; when none have
        /// it, this is a plain copy.
        /// </summary>
        private static Connection[] ToFilteredArray(Connection[] result)
        {
            return result.Any(c => c.IntelligentCacheAction == IntelligentCacheAction.Ignore) ? result.Where(c => c.IntelligentCacheAction != IntelligentCacheAction.Ignore).ToArray() : result.ToArray();
        }

        /// <summary>
        /// Uses the vault-level permission from data source settings. Allow, Deny and Role decide;
        /// Inherited, Override and unknown values return the caller's default.
        /// </summary>
        private static bool VerifyConnectionAccessFromSystemSettings(SecurityRoleRight right, bool defaultValue)
        {
            var permissions = ConnectionManager.DataSourceSettings.GetVaultPermissions(right);
            switch (permissions.Override)
            {
                case SecurityRoleOverride.Override:
                    break;
                case SecurityRoleOverride.Inherited:
                    return defaultValue;
                case SecurityRoleOverride.Allow:
                    return true;
                case SecurityRoleOverride.Role:
                    return SecurityRoleManager.UserHasRole(permissions.Roles, SecurityManager.UserInfoIDValue, SecurityManager.CurrentLoggedUserName);
                case SecurityRoleOverride.Deny:
                    return false;
                default:
                    return defaultValue;
            }

            return defaultValue;
        }
    }
}
