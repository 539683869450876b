/*
 * Edits the user's advanced security settings, offline mode, drag-and-drop permission and the flag
 * that disables SQL user management, as one page of a larger settings dialog. Other pages report
 * the user type, authentication type and "create database login" choice through OptionChanged;
 * these are cached and used to show or hide the SQL option. Save writes the controls into the
 * user's custom-security object and stores it back as XML, so nothing reaches the user entity
 * until Save runs.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using System;
using System.Linq;

#pragma warning disable 109

namespace Client.Views.Management.User
{
	public class UserAdvancedSettingsView : Gtk.Grid, ISettingPage, IOptionChangeAware
	{
		#region Constants
		private const int COMBOBOX_COLUMN_VALUE = 1;
		#endregion // Constants

		#region Builder Objects
		[Builder.Object]
		private readonly Frame frameSettings;
		[Builder.Object]
		private readonly Box boxDisableUserManagement;
		[Builder.Object]
		private readonly Box boxWarning;
		[Builder.Object]
		private readonly ComboBox cbOfflineMode;
		[Builder.Object]
		private readonly ComboBox cbAllowDragAndDrop;
		[Builder.Object]
		private readonly CheckButton chkDisableDatabaseUserManagement;
		#endregion // Builder Objects

		#region Private Fields
		private readonly UserEntity user;
		private readonly bool isNew;
		private readonly ISecurityManager manager;

		// Misc members
		private bool isLegacy;
		private CustomSecurity customSecurity;

		// IOptionChange members
		private UserType currentUserType;
		private ServerUserType currentAuthenticationType;
		private bool createDatabaseLoginSlashUser;
		#endregion // Private Fields 


		#region Constructors
		public UserAdvancedSettingsView(UserEntity user, ISecurityManager manager, bool isNew) : this(user, manager, isNew, BuilderHelper.CreateBuilder(@"/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Management/User/UserAdvancedSettingsView.cs")) {}

		/// <summary>
		/// The cached option fields must be set before LoadSettings and SetControlStates, which
		/// both read them; GetInitialAuthenticationType also sets isLegacy.
		/// </summary>
		private UserAdvancedSettingsView(UserEntity user, ISecurityManager manager, bool isNew, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			builder.Autoconnect(this);
			this.Translate();

			this.isNew = isNew;
			this.user = user;
			this.manager = manager;

			currentUserType = user.UserSecurity.IsAdministrator ? UserType.Administrator : UserType.RegularUser;
			currentAuthenticationType = this.GetInitialAuthenticationType();
			createDatabaseLoginSlashUser = true;

			this.boxWarning.Add(new InfoTextView { Text = UIResources.lblDisableSqlUserManagementText });

			this.LoadSettings();
			this.SetControlStates();
		}
		#endregion // Constructors 

		#region Properties 
		/// <summary>
		/// Falls back to the enum default when the combo has no active row.
		/// </summary>
		private OfflineMode CurrentOfflineMode
		{
			get
			{
				if (this.cbOfflineMode.GetActiveIter(out var iter) == true)
				{
					return (OfflineMode)this.cbOfflineMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return default(OfflineMode);
			}
		}

		private PermissionRightValue CurrentAllowDragAndDrop
		{
			get
			{
				if (this.cbAllowDragAndDrop.GetActiveIter(out var iter) == true)
				{
					return (PermissionRightValue)this.cbAllowDragAndDrop.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
				}

				return PermissionRightValue.False;
			}
		}

		/// <summary>
		/// Reads as true only for True, so InheritFromParent or no selection count as not allowed;
		/// setting it selects the True or False row.
		/// </summary>
		private bool CanAllowDragAndDrop
		{
			get => this.CurrentAllowDragAndDrop == PermissionRightValue.True;
			set => this.SetPermissionRightValue(this.cbAllowDragAndDrop, value);
		}
		#endregion // Properties 

		#region Public Functions
		/// <summary>
		/// DisableSqlUserManagement applies only to the two SQL Server authentication types. A new
		/// user has no visible checkbox, so the flag is the inverse of the "create database login"
		/// option: SqlServer with that option off gives true. An existing user takes the checkbox
		/// state. Always returns true.
		/// </summary>
		public bool Save()
        {
			this.customSecurity = this.user.UserSecurity.GetCustomSecurityObject();
			this.customSecurity.OfflineMode = this.CurrentOfflineMode;
			this.customSecurity.AllowDragAndDrop = this.CanAllowDragAndDrop;
			this.customSecurity.DisableSqlUserManagement = (this.currentAuthenticationType == ServerUserType.SqlServer || this.currentAuthenticationType == ServerUserType.SqlServerWithMembershipProvider) && (this.isNew ? !this.createDatabaseLoginSlashUser : this.chkDisableDatabaseUserManagement.Active);
			this.user.UserSecurity.CustomSecurity = this.customSecurity.ToXml();

			return true;
		}

		/// <summary>
		/// Unknown option names, and values of the wrong type, are ignored; each accepted change
		/// refreshes control visibility.
		/// </summary>
		public void OptionChanged(string optionName, object option)
        {
			switch (optionName)
            {
				case nameof(UserType):
					if (!(option is UserType userType))
                    {
						break;
                    }

					this.currentUserType = userType;
					this.SetControlStates();

					break;

				case "AuthenticationType":
					if (!(option is ServerUserType serverUserType))
                    {
						break;
                    }

					this.currentAuthenticationType = serverUserType;
					this.SetControlStates();

					break;

				case "CreateDatabaseLoginSlashUser":
					if (!(option is bool createDatabaseLogin))
                    {
						break;
                    }

					this.createDatabaseLoginSlashUser = createDatabaseLogin;
					this.SetControlStates();

					break;
            }
        }
		#endregion // Public Functions 

		#region Private Functions
		/// <summary>
		/// A server is legacy when it supports exactly one type and that type is None; legacy
		/// always yields None. A stored type is used as is, except that a new user still on Default
		/// takes the only supported type. Without a stored type the first supported type is used,
		/// or None when there is none.
		/// </summary>
		private ServerUserType GetInitialAuthenticationType()
        {
			var authenticationTypes = this.manager.SupportedServerUserTypes();
			this.isLegacy = !authenticationTypes.IsNullOrEmpty() && authenticationTypes.Length == 1 && authenticationTypes[0] == ServerUserType.None;

			ServerUserType authenticationType;

			if (this.user.UserSecurity.AuthenticationType.HasValue)
            {
				authenticationType = this.user.UserSecurity.ServerUserType;

				// Special case for when no user is selected for a new user.
				if (this.isNew && authenticationTypes.Length == 1 && authenticationType == ServerUserType.Default)
                {
					authenticationType = authenticationTypes.First();
                }
            }
			else
            {
				authenticationType = authenticationTypes.IsNullOrEmpty() ? ServerUserType.None : authenticationTypes.First();
			}

			if (this.isLegacy)
			{
				authenticationType = ServerUserType.None;
			}

			return authenticationType;
		}

		private void LoadSettings()
		{
			var currentUserType = this.currentUserType;
			this.customSecurity = this.user.UserSecurity.GetCustomSecurityObject();
			this.cbOfflineMode.PopulateLocalized(value => value == this.customSecurity.OfflineMode, new[] { OfflineMode.NotSpecified }, null);
			this.cbAllowDragAndDrop.PopulateLocalized(value => value == PermissionRightValue.False, new[] { default(PermissionRightValue), PermissionRightValue.InheritFromParent }, null);

			// Administrators always show drag-and-drop as allowed, whatever is stored.
			this.CanAllowDragAndDrop = currentUserType == UserType.Administrator || this.customSecurity.AllowDragAndDrop == true;
			this.chkDisableDatabaseUserManagement.Active = this.customSecurity.DisableSqlUserManagement;
		}

		private void SetControlStates()
        {
			var currentAuthenticationType = this.currentAuthenticationType;

			// The option shows only for existing users on a server that supports it and with a SQL
			// Server authentication type.
			this.boxDisableUserManagement.Visible = this.manager.IsDisableSqlUserManagementSupported && !this.isNew && (currentAuthenticationType == ServerUserType.SqlServer || currentAuthenticationType == ServerUserType.SqlServerWithMembershipProvider);
		}

		/// <summary>
		/// Does nothing unless the combo is backed by a ListStore. Foreach visits every row because
		/// the callback returns false, so if several rows match, the last one stays active.
		/// </summary>
		private void SetPermissionRightValue(ComboBox combo, bool value)
		{
			if (!(combo.Model is ListStore listStore))
			{
				return;
			}

			var expectedValue = value ? PermissionRightValue.True : PermissionRightValue.False;

			listStore.Foreach((model, path, iter) =>
			{
				if (expectedValue.Equals(model.GetValue(iter, COMBOBOX_COLUMN_VALUE)))
				{
					combo.SetActiveIter(iter);
				}

				return false;
			});
		}
		#endregion // Private Functions 
	}
}
