using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Management.Role
{
    /// <summary>
    /// The security groups that a role is a member of (legacy security): each checked group is one of its user group infos.
    /// </summary>
    public class RolePermissionsSettingsView : Gtk.Grid, ISettingPage
    {
        #region Fields
        private const int MODEL_COLUMN_IS_MEMBER = 0;
        private const int MODEL_COLUMN_VALUE = 3;

        [Builder.Object] private readonly TreeView tvSecurityGroups = null;
        [Builder.Object] private readonly ListStore storeSecurityGroups = null;
        #endregion

        #region Constructors
        public RolePermissionsSettingsView(RoleEntity role, ISecurityManager manager, IEnumerable<Guid> userGroupInfos) : this(role, manager, userGroupInfos, BuilderHelper.CreateBuilder())
        {
        }

        private RolePermissionsSettingsView(RoleEntity role, ISecurityManager manager, IEnumerable<Guid> userGroupInfos, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            var memberOf = new HashSet<Guid>(userGroupInfos ?? new Guid[0]);
            foreach (var groupInfo in (manager.GetAllGroupInfos() ?? new GroupInfoEntity[0]).OrderBy(g => g.Name))
            {
                var isMember = Guid.TryParse(groupInfo.ID, out var id) && memberOf.Contains(id);
                this.storeSecurityGroups.AppendValues(isMember, groupInfo.Name, groupInfo.Description, groupInfo);
            }
        }
        #endregion

        #region Properties
        public Guid[] UserGroupInfos
        {
            get
            {
                var result = new List<Guid>();
                this.storeSecurityGroups.Foreach((model, path, iter) =>
                {
                    if ((bool)model.GetValue(iter, MODEL_COLUMN_IS_MEMBER)
                        && model.GetValue(iter, MODEL_COLUMN_VALUE) is GroupInfoEntity groupInfo
                        && Guid.TryParse(groupInfo.ID, out var id))
                    {
                        result.Add(id);
                    }

                    return false;
                });

                return result.ToArray();
            }
        }
        #endregion

        #region Methods
        public bool Save()
        {
            return true;
        }
        #endregion

        #region UI Events
        private void OnMemberToggled(object sender, ToggledArgs args)
        {
            if (this.storeSecurityGroups.GetIterFromString(out var iter, args.Path))
            {
                this.storeSecurityGroups.SetValue(iter, MODEL_COLUMN_IS_MEMBER, !(bool)this.storeSecurityGroups.GetValue(iter, MODEL_COLUMN_IS_MEMBER));
            }
        }
        #endregion
    }
}
