/*
 * Shows a role's ID, name, description and administrator flag in widgets loaded from a builder
 * layout, and writes the edited values back into the role only when validation passes. The
 * constructor fills the widgets from the role. It shows the administrator check box only when the
 * manager supports custom or Active Directory roles, and enables it only when
 * SecurityManager.IsAdministrator is true. Toggling the box broadcasts an "isAdministrator" change
 * through OptionChangeManager. Save calls ValidateData first and leaves the role untouched on any
 * failure.
 */
using System;
using System.Windows.Forms;
using Gtk;
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Views.Management.Role
{
	public class RoleGeneralSettingsView : Gtk.Grid, ISettingPage
	{
		#region Properties

		[Gtk.Builder.Object] private readonly Entry txtID = null;
		[Gtk.Builder.Object] private readonly Entry txtName = null;
		[Gtk.Builder.Object] private readonly Entry txtDescription = null;
		[Gtk.Builder.Object] private readonly CheckButton chkAdministrator = null;

		private readonly RoleEntity role;
        private readonly ISecurityManager manager;

		#endregion

		#region Constructors

		public RoleGeneralSettingsView(RoleEntity role, ISecurityManager manager) : this(role, manager, BuilderHelper.CreateBuilder())
		{
		}

		/// <summary>
		/// Autoconnect must run before any widget field is used, since those fields stay null until
		/// the builder fills them.
		/// </summary>
		private RoleGeneralSettingsView(RoleEntity role, ISecurityManager manager, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			builder.Autoconnect(this);

			BuilderHelper.Translate(this);

			this.role = role;
            this.manager = manager;

			//Set Controls State
			txtID.Text = this.role.UserSecurity.ID.ToString().ToUpperInvariant();
			txtName.Text = this.role.UserSecurity.Name;
			txtDescription.Text = this.role.UserAccount.FullName;

			chkAdministrator.Active = this.role.UserSecurity.IsAdministrator;

			//Show option only if manager support custom or AD role
			chkAdministrator.Visible = this.manager.IsCustomRoleSupported || this.manager.IsActiveDirectoryRoleSupported;
			chkAdministrator.Sensitive = SecurityManager.IsAdministrator;

            // The handler is attached after Active is set, so loading the initial value does not
            // signal a change.
            chkAdministrator.Toggled += OnAdministratorToggle;
        }

		#endregion

		#region ISettingsPage Members

		/// <summary>
		/// Edits are applied to the role object in place. Nothing is written back when false is
		/// returned.
		/// </summary>
		public bool Save()
		{
			if (!ValidateData())
			{
				return false;
			}

			role.UserSecurity.Name = txtName.Text;
			role.UserAccount.FullName = txtDescription.Text;

			role.UserSecurity.IsAdministrator = chkAdministrator.Active;

			return true;
		}

		#endregion

		#region Methods

		private bool ValidateData()
		{
			if (string.IsNullOrWhiteSpace(txtName.Text))
			{
				UIService.ShowValidationMessage(MsgResources.TheNameIsRequired);
				return false;
			}

			if (txtName.Text.Contains("|"))
			{
				UIService.ShowValidationMessage(string.Format(MsgResources.TheNameContainsTheFollowingInvalidCharacters, "'|'"));
				return false;
			}

			//Data duplication
			if (RoleManager.DuplicateExists(txtName.Text, txtID.Text, manager))
			{
				UIService.ShowValidationMessage(MsgResources.TheRoleAlreadyExists);
				return false;
			}

			//Prevent screw all permissions			
			if (!string.IsNullOrEmpty(role.UserSecurity.Name) && role.UserSecurity.Name != txtName.Text &&
			    UIService.ShowYesNoQuestionMessage(MsgResources.ChangingTheRolesNameWillBreakThePermissionsAssociatedWithItDoYouWantToContinue) != DialogResult.Yes)
			{
				return false;
			}

			return true;
		}
		#endregion

		#region Events
		private void OnAdministratorToggle(object sender, EventArgs args)
		{
			OptionChangeManager.SignalChanges(this, "isAdministrator", chkAdministrator.Active);
		}
		#endregion
	}
}
