using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Windows
{
    /// <summary>
    /// Picks the roles and users that hold a right: the roles of the data source, then its users (their names followed by the user suffix).
    /// </summary>
    public class SecurityRoleBrowserWindow : BaseModalDialog
    {
        #region Constants

        private const int COLUMN_SELECTED = 0;
        private const int COLUMN_TEXT = 1;
        private const int COLUMN_ROLE = 2;

        #endregion

        #region Variables

        [Builder.Object] private readonly ListStore storeRoles;

        #endregion

        #region Constructor

        public SecurityRoleBrowserWindow(ISecurityManager securityManager, string[] hiddenRoles) : this(hiddenRoles, BuilderHelper.CreateBuilder())
        {
        }

        private SecurityRoleBrowserWindow(string[] hiddenRoles, Builder builder) : base(builder.GetRawOwnedObject("SecurityRoleBrowserWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            var hidden = new HashSet<string>(hiddenRoles ?? new string[0]);
            var security = ConnectionManager.DataSource?.Security;

            foreach (var role in (security?.GetGroupInfos() ?? new Daldevel.RemoteDesktopManager.Business.Entities.GroupInfoEntity[0]).Where(r => !string.IsNullOrEmpty(r.Name)).OrderBy(r => r.Name))
            {
                if (!hidden.Contains(role.Name))
                {
                    this.storeRoles.AppendValues(false, role.Name, role.Name);
                }
            }

            foreach (var user in (security?.GetUsers() ?? new Daldevel.RemoteDesktopManager.Business.Entities.UserEntity[0]).Where(u => !string.IsNullOrEmpty(u.UserSecurity?.Name)).OrderBy(u => u.UserSecurity.Name))
            {
                string role = user.UserSecurity.Name + SecurityRoleManager.UserSuffix;

                if (!hidden.Contains(role))
                {
                    this.storeRoles.AppendValues(false, user.UserSecurity.Name, role);
                }
            }
        }

        #endregion

        #region Properties

        public string[] Roles { get; private set; } = new string[0];

        #endregion

        #region Methods

        public void LoadUserRolesToSelection(string[] roles)
        {
            var selected = new HashSet<string>(roles ?? new string[0]);

            this.storeRoles.Foreach((model, path, iter) =>
            {
                this.storeRoles.SetValue(iter, COLUMN_SELECTED, selected.Contains(model.GetValue(iter, COLUMN_ROLE) as string));
                return false;
            });

            this.Roles = roles ?? new string[0];
        }

        #endregion

        #region UI Events

        private void OnRoleToggled(object sender, ToggledArgs args)
        {
            if (this.storeRoles.GetIter(out TreeIter iter, new TreePath(args.Path)))
            {
                this.storeRoles.SetValue(iter, COLUMN_SELECTED, !(bool)this.storeRoles.GetValue(iter, COLUMN_SELECTED));
            }
        }

        private void OnOk(object sender, EventArgs args)
        {
            var roles = new List<string>();

            this.storeRoles.Foreach((model, path, iter) =>
            {
                if ((bool)model.GetValue(iter, COLUMN_SELECTED))
                {
                    roles.Add(model.GetValue(iter, COLUMN_ROLE) as string);
                }

                return false;
            });

            this.Roles = roles.ToArray();
            this.Respond(ResponseType.Ok);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
        }

        #endregion
    }
}
