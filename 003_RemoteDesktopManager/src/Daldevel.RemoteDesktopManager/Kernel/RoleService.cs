using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The roles of the current data source's security, read from its users and kept until refreshed.
    /// </summary>
    public static class RoleService
    {
        #region Fields
        private static Dictionary<Guid, UserEntity> roles;
        #endregion

        #region Methods
        public static UserEntity GetRole(string roleID, bool refresh, bool useCache)
        {
            if (!Guid.TryParse(roleID, out Guid id))
            {
                return null;
            }

            if (refresh || !useCache || roles == null)
            {
                var users = DataSourceService.DataSource?.Security?.GetUsers() ?? new UserEntity[0];
                roles = users.Where(u => u?.UserSecurity != null).GroupBy(u => u.UserSecurity.ID).ToDictionary(g => g.Key, g => g.First());
            }

            return roles.TryGetValue(id, out var role) ? role : null;
        }
        #endregion

        /// <summary>
        /// Whether another role (not the one of this ID) already has the name.
        /// </summary>
        public static bool DuplicateExists(string name, string roleID, Managers.ISecurityManager manager)
        {
            return (manager?.GetAllRoles(true, true) ?? new RoleEntity[0])
                .Any(role => string.Equals(role.UserSecurity.Name, name, StringComparison.OrdinalIgnoreCase)
                             && !string.Equals(role.UserSecurity.ID.ToString(), roleID, StringComparison.OrdinalIgnoreCase));
        }
    }
}
