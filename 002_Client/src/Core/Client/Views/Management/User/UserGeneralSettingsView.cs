/*
 * Edits the general settings of one user entity: name, authentication type, TLS option, rights
 * level, names, email and license type. Construction loads the widgets from a GTK builder, fills
 * every control from the UserEntity in LoadSettings, then lets SetControlStates derive visibility
 * and sensitivity from the current selections and the security manager's capabilities. Each change
 * handler re-runs SetControlStates, and most also report the new value through
 * OptionChangeManager. ValidateData shows an error dialog and returns false at the first rule that
 * fails. Save writes the controls back into the entity without validating, and serializes the
 * shared CustomSecurity object into it as XML.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Controls;
using Client.Views.Management.Viewer;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using Action = System.Action;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Client.Views.Management.User
{
    /// <summary>
    /// Implements ISettingPage through the public Save and ValidateData methods; the read-only
    /// fields marked Builder.Object are filled by Autoconnect in the private constructor, not by
    /// assignments in this class.
    /// </summary>
    public class UserGeneralSettingsView : Grid, ISettingPage
    {
        /// <summary>
        /// Each enum-backed combo box model keeps the enum value in this column, and the Current*
        /// getters cast the value read from it back to their enum type.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object]
        private readonly Frame frameRights;

        [Builder.Object]
        private readonly ScrolledWindow scrolledWindowWarning;

        [Builder.Object]
        private readonly Box boxWarning;

        [Builder.Object]
        private readonly Image imgUser;

        [Builder.Object]
        private readonly Label lblUserLicenseType;

        [Builder.Object]
        private readonly Label lblEmail;

        [Builder.Object]
        private readonly Label lblLoginEmail;

        [Builder.Object]
        private readonly Entry txtID;

        [Builder.Object]
        private readonly Entry txtUserName;

        [Builder.Object]
        private readonly Entry txtAzureADFederation;

        [Builder.Object]
        private readonly Entry txtFirstName;

        [Builder.Object]
        private readonly Entry txtLastName;

        [Builder.Object]
        private readonly Entry txtEmail;

        [Builder.Object]
        private readonly Entry txtLoginEmail;

        [Builder.Object]
        private readonly ComboBox cbAuthenticationType;

        [Builder.Object]
        private readonly ComboBox cbTlsOption;

        [Builder.Object]
        private readonly ComboBox cbUserType;

        [Builder.Object]
        private readonly ComboBox cbUserLicenseType;

        [Builder.Object]
        private readonly CheckButton chkIntegratedSecurity;

        [Builder.Object]
        private readonly CheckButton chkCreateDatabaseLoginSlashUser;

        [Builder.Object]
        private readonly CheckButton chkContainedDatabaseUser;

        [Builder.Object]
        private readonly CheckButton chkIsGuestOrFederatedUser;

        [Builder.Object]
        private readonly CheckButton chkEnabled;

        [Builder.Object]
        private readonly CheckButton chkUserMustChangePasswordAtNextLogon;

        [Builder.Object]
        private readonly CheckButton chkSendUserEmailInvite;

        [Builder.Object]
        private readonly CheckButton chkCanAdd;

        [Builder.Object]
        private readonly CheckButton chkAddInRoot;

        [Builder.Object]
        private readonly CheckButton chkCanEdit;

        [Builder.Object]
        private readonly CheckButton chkMove;

        [Builder.Object]
        private readonly CheckButton chkCanDelete;

        [Builder.Object]
        private readonly Button butBrowseUser;

        [Builder.Object]
        private readonly Button butPasswordVisibility;

        [Builder.Object]
        private readonly Button butShowPasswordGenerator;

        [Builder.Object]
        private readonly Button butContainedDatabaseUserHelp;

        [Builder.Object]
        private readonly Button butHelp;

        [Builder.Object]
        private readonly SizeGroup sgAuthenticationType;

        [Builder.Object]
        private readonly SizeGroup sgPassword;

        [Builder.Object]
        private readonly SizeGroup sgContainedUser;

        [Builder.Object]
        private readonly SizeGroup sgAzureADFederation;

        [Builder.Object]
        private readonly SizeGroup sgTlsOption;

        [Builder.Object]
        private readonly SizeGroup sgEmail;

        /// <summary>
        /// Wraps the builder's password entry with the visibility button; Password reads and writes
        /// the text through this wrapper instead of a raw Entry.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        private readonly UserEntity user;

        /// <summary>
        /// True when the page creates a user. Password, user name and contained-user controls are
        /// only editable then, and several validation rules only apply then.
        /// </summary>
        private readonly bool isNew;

        private readonly Daldevel.RemoteDesktopManager.Managers.ISecurityManager manager;

        /// <summary>
        /// Captured once at construction from the Control key state; while true, the authentication
        /// type row stays visible and editable whatever the other conditions.
        /// </summary>
        private readonly bool forceEnableAuthenticationType;

        /// <summary>
        /// Stays null until LoadSettings assigns it. Save then mutates it and writes it back as
        /// XML, so Save depends on the constructor having run LoadSettings first.
        /// </summary>
        private CustomSecurity customSecurity;

        /// <summary>
        /// Holds the user's stored authentication type when the manager does not list it.
        /// NotAssigned means none; SetControlStates compares the current selection against this
        /// value.
        /// </summary>
        private ServerUserType unsupportedServerUserType = ServerUserType.NotAssigned;

        /// <summary>
        /// True only when the manager supports exactly one authentication type and that type is
        /// MultipleSQLSever; LoadSettings then forces that selection.
        /// </summary>
        private bool isLegacy;

        public UserGeneralSettingsView(UserEntity user, Daldevel.RemoteDesktopManager.Managers.ISecurityManager manager, bool isNew)
            : this(user, manager, isNew, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Builds the page from the builder's MainWidget. Fields are bound before anything touches
        /// them, the widgets are filled, and only then are control states computed from those
        /// values.
        /// </summary>
        private UserGeneralSettingsView(UserEntity user, Daldevel.RemoteDesktopManager.Managers.ISecurityManager manager, bool isNew, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Autoconnect assigns the Builder.Object fields and wires the builder's signal
            // handlers to the On* methods, so every later line can use those fields.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // Read once here; pressing or releasing Control later does not change the
            // authentication type row.
            this.forceEnableAuthenticationType = UIService.ControlPressed;

            this.isNew = isNew;
            this.user = user;
            this.manager = manager;

            new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));
            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butPasswordVisibility") as Button);

            // The warning text shown when database login creation is unchecked; SetControlStates
            // decides whether its box is visible.
            this.boxWarning.Add(new InfoTextView() { Text = UIResources.lblCreateDatabaseLoginSlashUserNotCheckedWarning });

            // LoadSettings must run first, because SetControlStates reads the combo selections and
            // checkbox states that it sets.
            LoadSettings();
            SetControlStates();
        }

        /// <summary>
        /// True only for SQLSever or MultipleSQLSever authentication with the create-login checkbox
        /// both checked and visible. A checked box hidden by SetControlStates counts as false.
        /// </summary>
        public bool CreateSQLServerLogin
        {
            get
            {
                return (CurrentAuthenticationType == ServerUserType.SQLSever || CurrentAuthenticationType == ServerUserType.MultipleSQLSever) && (this.chkCreateDatabaseLoginSlashUser.Active && this.chkCreateDatabaseLoginSlashUser.Visible);
            }

            set
            {
                // The setter only changes the checkbox; the getter's conditions still apply when
                // it is read back.
                this.chkCreateDatabaseLoginSlashUser.Active = value;
            }
        }

        public bool IntegratedSecurity
        {
            get
            {
                // Since && binds tighter than ||, this is three alternatives. For example, Windows
                // or Domain authentication with Windows support gives true even when the checkbox
                // is unchecked, while SQLSever also needs SQL Windows support and a checked box.
                return manager.IsWindowsAuthenticationSupported && this.CurrentAuthenticationType == ServerUserType.MultipleSQLSever && chkIntegratedSecurity.Active || manager.IsSQLWindowsAuthenticationSupported && this.CurrentAuthenticationType == ServerUserType.SQLSever && chkIntegratedSecurity.Active || manager.IsWindowsAuthenticationSupported && (this.CurrentAuthenticationType == ServerUserType.Windows || this.CurrentAuthenticationType == ServerUserType.Domain);
            }
        }

        public string Password
        {
            get
            {
                return this.txtPassword.Password;
            }
        }

        private UserType CurrentUserType
        {
            get
            {
                TreeIter iter;

                // With no active row, for example before the combo is populated, the getter falls
                // back to Read, the least privileged type.
                if (this.cbUserType.GetActiveIter(out iter))
                {
                    return (UserType)this.cbUserType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return UserType.Read;
            }
        }

        private ServerUserType CurrentAuthenticationType
        {
            get
            {
                TreeIter iter;

                // With no active row this returns NotAssigned, which ValidateData rejects when
                // user profiles are supported.
                if (this.cbAuthenticationType.GetActiveIter(out iter))
                {
                    return (ServerUserType)this.cbAuthenticationType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return ServerUserType.NotAssigned;
            }
        }

        private TlsOption CurrentTlsOption
        {
            get
            {
                TreeIter iter;

                // Defaults to SecureChannelOnly when nothing is selected; Save ignores the value
                // anyway when the manager does not support TLS options.
                if (this.cbTlsOption.GetActiveIter(out iter))
                {
                    return (TlsOption)this.cbTlsOption.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return TlsOption.SecureChannelOnly;
            }
        }

        private UserLicenceTypeMode CurrentUserLicenseType
        {
            get
            {
                TreeIter iter;

                // Defaults to Lite when no license type row is selected.
                if (this.cbUserLicenseType.GetActiveIter(out iter))
                {
                    return (UserLicenceTypeMode)this.cbUserLicenseType.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return UserLicenceTypeMode.Lite;
            }
        }

        /// <summary>
        /// Counts the rows in the authentication type model; SetControlStates uses this count to
        /// hide the row when only one choice exists.
        /// </summary>
        private int AuthenticationTypeCount
        {
            get
            {
                var count = 0;

                // The Foreach callback returns false so GTK keeps iterating; returning true would
                // stop after the first row and undercount.
                this.cbAuthenticationType.Model.Foreach((model, path, iter) => { count++;

                    return false; });

                return count;
            }
        }

        /// <summary>
        /// These properties map rights straight onto the checkboxes, so setting one also moves the
        /// checkbox and can fire its toggle handler.
        /// </summary>
        private bool CanAdd { get => this.chkCanAdd.Active; set => this.chkCanAdd.Active = value; }

        private bool CanAddInRoot { get => this.chkAddInRoot.Active; set => this.chkAddInRoot.Active = value; }

        private bool CanDelete { get => this.chkCanDelete.Active; set => this.chkCanDelete.Active = value; }

        private bool CanEdit { get => this.chkCanEdit.Active; set => this.chkCanEdit.Active = value; }

        private bool CanMove { get => this.chkMove.Active; set => this.chkMove.Active = value; }

        /// <summary>
        /// Writes the controls into the user entity. Rights come from the user type: Administrator
        /// and Write grant everything, Read denies everything, and only Custom copies the
        /// individual checkboxes.
        /// </summary>
        public bool Save()
        {
            UserType userType = this.CurrentUserType;

            this.user.UserSecurity.Name = this.txtUserName.Text;
            this.user.UserSecurity.IsEnabled = this.chkEnabled.Active;

            switch (userType)
            {
                case UserType.Administrator:
                    // Only Administrator also sets the four access flags to true; no other branch
                    // sets them, so they keep whatever values the entity already had.
                    this.user.UserSecurity.IsAdministrator = true;
                    this.user.UserSecurity.CanAdd = true;
                    this.user.UserSecurity.CanDelete = true;
                    this.user.UserSecurity.CanEdit = true;
                    // Uses the field loaded in LoadSettings, which the constructor always assigns
                    // before Save can be called.
                    this.customSecurity.DenyAddInRoot = false;
                    this.customSecurity.CanMove = true;
                    this.user.UserSecurity.HasAccessRDM = true;
                    this.user.UserSecurity.HasAccessWeb = true;
                    this.user.UserSecurity.HasAccessWebLogin = true;
                    this.user.UserSecurity.HasAccessLauncher = true;

                    break;
                case UserType.Write:
                    this.user.UserSecurity.IsAdministrator = false;
                    this.user.UserSecurity.CanAdd = true;
                    this.user.UserSecurity.CanDelete = true;
                    this.user.UserSecurity.CanEdit = true;
                    this.customSecurity.DenyAddInRoot = false;
                    this.customSecurity.CanMove = true;

                    break;
                case UserType.Custom:
                    this.user.UserSecurity.IsAdministrator = false;
                    this.user.UserSecurity.CanAdd = this.CanAdd;
                    this.user.UserSecurity.CanDelete = this.CanDelete;
                    this.user.UserSecurity.CanEdit = this.CanEdit;
                    this.customSecurity.DenyAddInRoot = !this.CanAddInRoot;
                    // Moving is only granted when add, edit and move are all checked. For example,
                    // add and move checked with edit unchecked saves CanMove as false, matching
                    // the chkMove sensitivity rule in SetControlStates.
                    this.customSecurity.CanMove = this.CanAdd && this.CanEdit && this.CanMove;

                    break;

                case UserType.Read:
                    this.user.UserSecurity.IsAdministrator = false;
                    this.user.UserSecurity.CanAdd = false;
                    this.user.UserSecurity.CanDelete = false;
                    this.user.UserSecurity.CanEdit = false;
                    this.customSecurity.DenyAddInRoot = true;
                    this.customSecurity.CanMove = false;

                    break;
            }

            this.user.UserSecurity.ServerUserType = this.CurrentAuthenticationType;
            this.user.UserSecurity.LoginEmail = this.txtLoginEmail.Text;
            // A checked box is ignored while hidden, so the flag is only saved when
            // SetControlStates judged it supported for the current authentication type.
            this.user.UserAccount.UserMustChangePasswordAtNextLogon = this.chkUserMustChangePasswordAtNextLogon.Visible && this.chkUserMustChangePasswordAtNextLogon.Active;

            // When the manager does not support TLS options, None is stored whatever the hidden
            // combo shows.
            this.customSecurity.TlsOption = this.manager.IsTlsOptionSupported ? this.CurrentTlsOption : TlsOption.None;
            this.customSecurity.IntegratedSecurity = this.IntegratedSecurity;
            this.customSecurity.ContainedDatabaseUser = this.chkContainedDatabaseUser.Active;
            // The federation text is only kept while the guest or federated checkbox is checked;
            // otherwise an empty string is stored.
            this.customSecurity.AzureADFederation = this.chkIsGuestOrFederatedUser.Active ? this.txtAzureADFederation.Text : string.Empty;
            // Without user profile support, first and last names are merged into FullName; with
            // it, they go to the profile fields and FullName is left as it was.
            if (!this.manager.IsUserProfileSupported)
            {
                this.user.UserAccount.FullName = FormatFullName(this.txtFirstName.Text, this.txtLastName.Text);
            }
            else
            {
                this.user.UserProfile.FirstName = this.txtFirstName.Text;
                this.user.UserProfile.LastName = this.txtLastName.Text;
            }

            this.user.UserAccount.Email = this.txtEmail.Text;
            this.user.SendEmailInvite = this.chkSendUserEmailInvite.Active;
            this.user.UserSecurity.UserLicenceType = this.CurrentUserLicenseType;

            // Every CustomSecurity change made above only reaches the entity through this
            // serialization.
            this.user.UserSecurity.CustomSecurity = this.customSecurity.ToXml();

            // Returns true on every path; any rejection has to happen in ValidateData.
            return true;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, showing one error message, so a form
        /// with several problems reports only the earliest one.
        /// </summary>
        public bool ValidateData()
        {
            if (manager.IsUserProfileSupported && this.CurrentAuthenticationType == ServerUserType.NotAssigned)
            {
                UIManager.ShowErrorMessage(MsgResources.TheAuthenticationTypeIsRequired);
                return false;
            }

            if (String.IsNullOrWhiteSpace(this.txtUserName.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            // The pipe character is rejected in user names, and the error message names it as the
            // invalid character.
            if (this.txtUserName.Text.Contains("|"))
            {
                UIManager.ShowErrorMessage(String.Format(MsgResources.TheNameContainsTheFollowingInvalidCharacters, @"'|'"));

                return false;
            }

            // Passes the integrated security result and the new-user flag, so the manager can
            // judge the same name differently for Windows and SQL logins.
            if (!this.manager.ValidateUserName(this.txtUserName.Text, this.IntegratedSecurity, this.isNew))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserIsInvalid);
                return false;
            }

            // Sends both the entered name and the displayed ID to the duplicate check.
            if (UserManager.UserInfoDuplicateExists(this.txtUserName.Text, this.txtID.Text, this.manager))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserAlreadyExists);
                return false;
            }

            if (this.manager.IsUserEmailRequired && string.IsNullOrEmpty(this.txtEmail.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheEmailIsRequired);
                return false;
            }

            if (!string.IsNullOrEmpty(this.txtEmail.Text) && !ValidationUtils.IsValidEmailAddress(this.txtEmail.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheEmailHasInvalidFormat);
                return false;
            }

            // Only new users need a password. Existing users cannot edit the password field, since
            // SetControlStates makes it insensitive.
            if (this.isNew && string.IsNullOrWhiteSpace(this.txtPassword.Password))
            {
                // Reads as (SQLSever and create login and not integrated) or Local. For example,
                // Local with a blank password always fails, while SQLSever with the create-login
                // box unchecked passes.
                if ((this.CurrentAuthenticationType == ServerUserType.SQLSever) && this.chkCreateDatabaseLoginSlashUser.Active && !this.chkIntegratedSecurity.Active || this.CurrentAuthenticationType == ServerUserType.Local)
                {
                    UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);

                    return false;
                }
            }

            // A new Office365Local guest or federated user needs a federation domain; unchecking
            // the box skips this check.
            if (isNew && CurrentAuthenticationType == ServerUserType.Office365Local && this.chkIsGuestOrFederatedUser.Active && string.IsNullOrEmpty(this.txtAzureADFederation.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.AzureDomainIsRequired);

                return false;
            }

            // The complexity and pwned checks below only apply to new Local users, using the data
            // source's password policy.
            if (this.isNew && this.CurrentAuthenticationType == ServerUserType.Local)
            {
                Daldevel.RemoteDesktopManager.Business.DataSourceSettings dss = ConnectionManager.DataSourceSettings;
                if (dss.CustomUserPasswordTemplateUsage != PasswordComplexityTemplateUsage.None)
                {
                    PasswordComplexity policyCheck = new PasswordComplexity();

                    bool templateCheck = false;

                    switch (dss.CustomUserPasswordTemplateUsage)
                    {
                        case PasswordComplexityTemplateUsage.EnterpriseTemplate:
                            // Looks up the enterprise template by ID. If no template has that ID
                            // the check passes, so a missing template never blocks the password.
                            PasswordConfiguration passwordConfigurationTemplate = dss.PasswordConfigurationTemplates.FirstOrDefault(x => x.ID == dss.CustomUserPasswordTemplateID);
                            if (passwordConfigurationTemplate == null)
                            {
                                templateCheck = true;
                            }
                            else
                            {
                                policyCheck = passwordConfigurationTemplate.ToComplexity();
                                templateCheck = PasswordComplexityManager.CheckPasswordComplexity(this.txtPassword.Password, policyCheck);
                            }

                            break;
                        // Fixed policy: at least 8 characters, with at least one lowercase letter,
                        // one uppercase letter, one digit and one symbol.
                        case PasswordComplexityTemplateUsage.NISTTemplate:
                            policyCheck.MinimumLengthCount = 8;
                            policyCheck.MinimumLowerCaseCount = 1;
                            policyCheck.MinimumUpperCaseCount = 1;
                            policyCheck.MinimumNumericCount = 1;
                            policyCheck.MinimumSymbolCount = 1;
                            templateCheck = PasswordComplexityManager.CheckPasswordComplexity(this.txtPassword.Password, policyCheck);
                            break;

                        // Copies each minimum from the data source settings into the policy.
                        case PasswordComplexityTemplateUsage.Custom:
                            policyCheck.MinimumLengthCount = dss.CustomUserPasswordMinimumLength;
                            policyCheck.MinimumLowerCaseCount = dss.CustomUserPasswordMinimumLowercase;
                            policyCheck.MinimumUpperCaseCount = dss.CustomUserPasswordMinimumUppercase;
                            policyCheck.MinimumNumericCount = dss.CustomUserPasswordMinimumNumeric;
                            policyCheck.MinimumSymbolCount = dss.CustomUserPasswordMinimumSymbols;
                            templateCheck = PasswordComplexityManager.CheckPasswordComplexity(this.txtPassword.Password, policyCheck);
                            break;
                    }

                    // When the usage has none of the three listed values, templateCheck stays
                    // false and the password is rejected.
                    if (!templateCheck)
                    {
                        UIManager.ShowErrorMessage(MsgResources.ThePasswordDoesNotMeetThePasswordTemplateRequirements);
                        return false;
                    }
                }

                // Only Yes, Error and HttpFailure block saving. Any other result lets validation
                // continue, and a failed lookup blocks rather than passes.
                if (dss.CustomUserPasswordPwnedUsage == PasswordPwnedUsage.BlockAutoGenerated)
                {
                    var passwordPwned = PwnedManager.IsPasswordPwned(this.txtPassword.Password);
                    switch (passwordPwned)
                    {
                        case PasswordPwnedResult.Yes:
                            UIManager.ShowErrorMessage(MsgResources.ThisPasswordHasBeenPwnedPleaseChooseADifferentPassword);
                            return false;
                        case PasswordPwnedResult.Error:
                        case PasswordPwnedResult.HttpFailure:
                            UIManager.ShowErrorMessage(MsgResources.UnableToCheckForPwnedPasswordPleaseCheckYourInternetSettingsOrDisableThePwnedCheck);
                            return false;
                    }
                }
            }

            // Checked last, so a new Office365Local user passes every field check before the
            // manager's permission to save Azure AD users is tested.
            if (isNew && this.CurrentAuthenticationType == ServerUserType.Office365Local && !manager.CanUserSaveAzureADUser)
            {
                UIManager.ShowErrorMessage(String.Format(MsgResources.CannotCreateOffice365AzureADUserWithAccountNoneAzureADAccount, SecurityManager.CurrentLoggedUserName));

                return false;
            }

            return true;
        }

        /// <summary>
        /// Joins the parts with one space and drops an empty side. For example, "Alex" and "" gives
        /// "Alex", "" and "Grant" gives "Grant", and both empty gives an empty string.
        /// </summary>
        private static string FormatFullName(string firstName, string lastName)
        {
            if (string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(lastName))
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(lastName))
            {
                return firstName;
            }

            if (string.IsNullOrEmpty(firstName))
            {
                return lastName;
            }

            return firstName + @" " + lastName;
        }

        /// <summary>
        /// Fills every control from the entity. It also works out the authentication type list and
        /// selection, derives the user type from the stored rights, and assigns the shared
        /// customSecurity field.
        /// </summary>
        private void LoadSettings()
        {
            // The create-login checkbox always starts checked; it is not loaded from the entity.
            this.chkCreateDatabaseLoginSlashUser.Active = true;

            this.imgUser.Pixbuf = this.user.LargeImage.ToPixbuf();

            var availableUserAuthenticationTypes = this.manager.SupportedServerUserTypes();

            // For example, a supported list holding only MultipleSQLSever gives true; a null,
            // empty or longer list gives false.
            this.isLegacy = !availableUserAuthenticationTypes.IsNullOrEmpty() && availableUserAuthenticationTypes.Length == 1 && availableUserAuthenticationTypes[0] == ServerUserType.MultipleSQLSever;

            ServerUserType currentUserAuthenticationType;
            // A stored authentication type is kept even when the manager no longer supports it;
            // otherwise the first supported type is selected.
            if (this.user.UserSecurity.AuthenticationType.HasValue)
            {
                currentUserAuthenticationType = this.user.UserSecurity.ServerUserType;

                // For a new user with no assigned type and exactly one supported type, that type
                // is preselected.
                if (this.isNew && availableUserAuthenticationTypes.Length == 1 && currentUserAuthenticationType == ServerUserType.NotAssigned)
                {
                    currentUserAuthenticationType = availableUserAuthenticationTypes.First();
                }

                // Adds the stored but unsupported type to the list, so the combo can still show
                // it, and remembers it so SetControlStates keeps the row visible and editable.
                if (!this.isLegacy && !availableUserAuthenticationTypes.Contains(currentUserAuthenticationType))
                {
                    this.unsupportedServerUserType = currentUserAuthenticationType;
                    availableUserAuthenticationTypes = availableUserAuthenticationTypes.Union(new[] { currentUserAuthenticationType }).ToArray();
                }
            }
            else
            {
                // When the manager reports no types, MultipleSQLSever is used as the fallback.
                currentUserAuthenticationType = availableUserAuthenticationTypes.IsNullOrEmpty() ? ServerUserType.MultipleSQLSever : availableUserAuthenticationTypes.First();
            }

            // The legacy case overrides every choice made above.
            if (this.isLegacy)
            {
                currentUserAuthenticationType = ServerUserType.MultipleSQLSever;
            }

            // The predicate marks which listed value becomes the active row.
            EnumHelper.PopulateLocalizedFromList(this.cbAuthenticationType, availableUserAuthenticationTypes, (ServerUserType value) => value == currentUserAuthenticationType);
            this.txtID.Text = this.user.UserSecurity.ID.ToString().ToUpperInvariant();
            this.txtUserName.Text = this.user.UserSecurity.Name;

            this.CanAdd = this.user.UserSecurity.CanAdd;
            this.CanDelete = this.user.UserSecurity.CanDelete;
            this.CanEdit = this.user.UserSecurity.CanEdit;

            this.chkEnabled.Active = this.user.UserSecurity.IsEnabled;
            this.txtLoginEmail.Text = this.user.UserSecurity.LoginEmail;
            this.chkUserMustChangePasswordAtNextLogon.Active = this.user.UserAccount.UserMustChangePasswordAtNextLogon;

            // This local object shadows the field until it is assigned from the stored string
            // further down.
            CustomSecurity customSecurity = this.user.UserSecurity.GetCustomSecurityObject();
            EnumHelper.PopulateLocalized(this.cbTlsOption, value => value == customSecurity.TlsOption, TlsOption.None);
            this.chkContainedDatabaseUser.Active = customSecurity.ContainedDatabaseUser;
            this.txtAzureADFederation.Text = customSecurity.AzureADFederation;
            this.chkIsGuestOrFederatedUser.Active = !string.IsNullOrEmpty(customSecurity.AzureADFederation);

            // Derives the user type from stored rights. Administrator wins first; Write needs all
            // three rights plus adding in root and moving; Read has none of the three; any other
            // mix is Custom.
            UserType type;
            if (this.user.UserSecurity.IsAdministrator)
            {
                type = UserType.Administrator;
            }
            else if (this.user.UserSecurity.CanAdd && this.user.UserSecurity.CanDelete && this.user.UserSecurity.CanEdit && !customSecurity.DenyAddInRoot && customSecurity.CanMove)
            {
                type = UserType.Write;
            }
            else if (!this.user.UserSecurity.CanAdd && !this.user.UserSecurity.CanDelete && !this.user.UserSecurity.CanEdit)
            {
                type = UserType.Read;
            }
            else
            {
                type = UserType.Custom;
            }

            // The branch depends on the logged-in user: only the non-administrator call passes
            // UserType.Administrator as the extra argument.
            if (SecurityManager.IsAdministrator)
            {
                EnumHelper.PopulateLocalized(this.cbUserType, value => value == type);
            }
            else
            {
                EnumHelper.PopulateLocalized(this.cbUserType, value => value == type, UserType.Administrator);
            }

            // A Custom user reloads each checkbox, including add-in-root and move, from the stored
            // values.
            if (type == UserType.Custom)
            {
                this.CanAdd = this.user.UserSecurity.CanAdd;
                this.CanEdit = this.user.UserSecurity.CanEdit;
                this.CanDelete = this.user.UserSecurity.CanDelete;
                this.CanAddInRoot = !customSecurity.DenyAddInRoot;
                this.CanMove = customSecurity.CanMove;
            }

            this.txtEmail.Text = this.user.UserAccount.Email;
            this.txtFirstName.Text = this.user.UserProfile.FirstName;
            this.txtLastName.Text = this.user.UserProfile.LastName;
            // When FullName is set, it fills any profile name that is empty. For example, "Alex
            // Lee Grant" gives first name "Alex" and puts "Lee" and "Grant", joined by a space,
            // into the last name; names already in the profile are kept.
            var fullName = !String.IsNullOrEmpty(this.user.UserAccount.FullName) ? this.user.UserAccount.FullName.Split(' ').ToArray() : null;
            if (fullName != null)
            {
                this.txtFirstName.Text = string.IsNullOrEmpty(this.user.UserProfile.FirstName) ? fullName.FirstOrDefault() : this.user.UserProfile.FirstName;
                if (String.IsNullOrEmpty(this.user.UserProfile.LastName))
                {
                    fullName = fullName.Skip(1).ToArray();
                    if (!fullName.IsNullOrEmpty())
                    {
                        this.txtLastName.Text = fullName.Aggregate((current, next) => current + @" " + next, string.Empty);
                    }
                }
                else
                {
                    this.txtLastName.Text = this.user.UserProfile.LastName;
                }
            }


            // An empty stored string yields a new object with the permissive defaults listed;
            // otherwise the object parsed above is reused, so Save writes back the user's existing
            // settings.
            this.customSecurity = String.IsNullOrEmpty(this.user.UserSecurity.CustomSecurity) ? new CustomSecurity() { CanExport = true, CanImport = true, CanViewDetails = true, CanViewGlobalLogs = true, CanViewInformations = true, OfflineMode = OfflineMode.Automatic, AllowDragAndDrop = true, CanMove = true } : customSecurity;

            this.chkIntegratedSecurity.Active = this.customSecurity.IntegratedSecurity;
            this.CanAddInRoot = !this.customSecurity.DenyAddInRoot;
            this.CanMove = this.customSecurity.CanMove;

            // Administrators show all three rights checked whatever is stored.
            if (type == UserType.Administrator)
            {
                this.CanAdd = true;
                this.CanDelete = true;
                this.CanEdit = true;
            }

            // Integrated security is cleared when the manager lacks Windows authentication
            // support.
            if (!this.manager.IsWindowsAuthenticationSupported)
            {
                this.chkIntegratedSecurity.Active = false;
            }

            EnumHelper.PopulateLocalized(this.cbUserLicenseType, value => value == this.user.UserSecurity.UserLicenceType);
        }

        /// <summary>
        /// Recomputes visibility and sensitivity from the current selections and the manager's
        /// capabilities. It runs after loading and after every change, and it reads widget states,
        /// including Visible values it sets itself, so statement order matters.
        /// </summary>
        private void SetControlStates()
        {
            UserType userType = this.CurrentUserType;
            ServerUserType currentUserAuthenticationType = this.CurrentAuthenticationType;
            // For example, SQLSever with user name "sa" gives false, and so does SQLSever with
            // integrated security visible and checked; Local only needs the manager's support.
            bool isUserMustChangePasswordAtNextLogonSupported = this.manager.IsUserMustChangePasswordAtNextLogonSupported && (this.CurrentAuthenticationType == ServerUserType.Local || (this.CurrentAuthenticationType == ServerUserType.SQLSever && this.txtUserName.Text != "sa" && (!this.chkIntegratedSecurity.Visible || !this.chkIntegratedSecurity.Active)));

            this.frameRights.Visible = userType == UserType.Custom;

            this.chkCanDelete.Sensitive = userType == UserType.Custom;
            this.chkCanEdit.Sensitive = userType == UserType.Custom;
            this.chkCanAdd.Sensitive = userType == UserType.Custom;

            // Integrated security is only offered for new users, and only for MultipleSQLSever or
            // for SQLSever when SQL Windows authentication is supported.
            this.chkIntegratedSecurity.Visible = manager.IsWindowsAuthenticationSupported && this.isNew && (currentUserAuthenticationType == ServerUserType.SQLSever && manager.IsSQLWindowsAuthenticationSupported || currentUserAuthenticationType == ServerUserType.MultipleSQLSever);
            this.chkUserMustChangePasswordAtNextLogon.Visible = isUserMustChangePasswordAtNextLogonSupported;
            this.chkSendUserEmailInvite.Visible = manager.IsUserEmailInviteSupported;
            this.chkSendUserEmailInvite.Sensitive = !string.IsNullOrWhiteSpace(this.txtEmail.Text);
            // Adding in root needs add or edit, while moving needs both add and edit, the same
            // rule Save applies to CanMove.
            this.chkAddInRoot.Sensitive = userType == UserType.Custom && (this.CanAdd || this.CanEdit);
            this.chkAddInRoot.Visible = ConnectionManager.DataSourceSettings.UseLegacySecurity;
            this.chkMove.Sensitive = userType == UserType.Custom && this.CanAdd && this.CanEdit;
            this.chkEnabled.Visible = manager.IsDisableUserSupported;
            // The password is only editable for new users without integrated security, and only
            // when creating a login or using Local authentication.
            this.txtPassword.Sensitive = this.isNew && (!this.IntegratedSecurity && (chkCreateDatabaseLoginSlashUser.Active || this.CurrentAuthenticationType == ServerUserType.Local));
            this.butPasswordVisibility.Sensitive = this.butShowPasswordGenerator.Sensitive = this.txtPassword.Sensitive;
            this.txtUserName.Sensitive = this.isNew;
            this.imgUser.Visible = !this.isNew;
            this.txtLoginEmail.Visible = false;
            this.lblLoginEmail.Visible = false;

            // The login email fields are hidden by default and only shown for Domain
            // authentication when the manager is a CurrentDataSourceSecurityManager that supports
            // login email.
            if (this.CurrentAuthenticationType == ServerUserType.Domain)
            {
                var csds = this.manager as CurrentDataSourceSecurityManager;
                if (csds != null)
                {
                    this.txtLoginEmail.Visible = csds.IsLoginEmailSupported;
                    this.lblLoginEmail.Visible = csds.IsLoginEmailSupported;
                }
            }


            // The federation row is shown for Office365Local when a federation value exists or the
            // user is new, but only a new user with the guest box checked can edit it.
            bool azureADVisible = (!string.IsNullOrEmpty(this.txtAzureADFederation.Text) || this.isNew) && currentUserAuthenticationType == ServerUserType.Office365Local;
            this.sgAzureADFederation.Widgets.ForEach(widget => widget.Visible = azureADVisible);
            this.chkIsGuestOrFederatedUser.Visible = azureADVisible && this.isNew;
            this.txtAzureADFederation.Sensitive = azureADVisible && this.isNew && this.chkIsGuestOrFederatedUser.Active;

            // Contained database user options need both manager capabilities, a checked
            // create-login box, a new user, and SQLSever or Office365Local authentication.
            bool containedVisible = manager.IsContainedDatabaseUserSupported && manager.IsCreateDatabaseLoginSupported && this.chkCreateDatabaseLoginSlashUser.Active && (currentUserAuthenticationType == ServerUserType.SQLSever || currentUserAuthenticationType == ServerUserType.Office365Local) && this.isNew;
            this.sgContainedUser.Widgets.ForEach(widget => widget.Visible = containedVisible);
            this.chkContainedDatabaseUser.Sensitive = containedVisible && currentUserAuthenticationType != ServerUserType.Office365Local;

            var user = SecurityManager.GetCurrentLoggedInUser();
            // When the selected type or the logged-in user's type is Office365Local, the contained
            // user box is forced on and locked.
            if (containedVisible && (currentUserAuthenticationType == ServerUserType.Office365Local || (user != null && user.UserSecurity.ServerUserType == ServerUserType.Office365Local)))
            {
                this.chkContainedDatabaseUser.Sensitive = false;
                this.chkContainedDatabaseUser.Active = true;
            }

            this.sgTlsOption.Widgets.ForEach(widget => widget.Visible = manager.IsTlsOptionSupported);
            this.sgEmail.Widgets.ForEach(widget => widget.Visible = manager.DataSourceType != DataSourceType.Offline);

            // Password widgets are only visible for new users with SQLSever, Local or
            // MultipleSQLSever authentication.
            this.sgPassword.Widgets.ForEach(widget => widget.Visible = this.isNew && (currentUserAuthenticationType == ServerUserType.SQLSever || currentUserAuthenticationType == ServerUserType.Local || currentUserAuthenticationType == ServerUserType.MultipleSQLSever));
            // Reads txtPassword.Visible, which the size-group loop just above has already set.
            this.chkCreateDatabaseLoginSlashUser.Visible = this.isNew && manager.IsCreateDatabaseLoginSupported && this.txtPassword.Visible && (currentUserAuthenticationType == ServerUserType.MultipleSQLSever || currentUserAuthenticationType == ServerUserType.SQLSever || currentUserAuthenticationType == ServerUserType.Office365Local);
            // The warning appears exactly when a new SQL user could get a database login but the
            // checkbox is unchecked.
            this.scrolledWindowWarning.Visible = this.boxWarning.Visible = this.isNew && manager.IsCreateDatabaseLoginSupported && (currentUserAuthenticationType == ServerUserType.MultipleSQLSever || currentUserAuthenticationType == ServerUserType.SQLSever) && !chkCreateDatabaseLoginSlashUser.Active;
            // The row is shown when more than one type exists and profiles are supported, or when
            // the type is assumed, unsupported or forced. Since both values default to
            // NotAssigned, an empty selection also matches the unsupported type and shows the row.
            this.sgAuthenticationType.Widgets.ForEach(widget => widget.Visible = (this.AuthenticationTypeCount != 1 && manager.IsUserProfileSupported) || (this.user.UserSecurity.IsServerUserTypeAssumed && this.AuthenticationTypeCount != 1) || currentUserAuthenticationType == this.unsupportedServerUserType || this.forceEnableAuthenticationType);
            // Existing users can change the type only when it was assumed, is unsupported, or
            // Control was held at construction.
            this.cbAuthenticationType.Sensitive = this.isNew || this.user.UserSecurity.IsServerUserTypeAssumed || currentUserAuthenticationType == this.unsupportedServerUserType || this.forceEnableAuthenticationType;

            // The combo follows the label, so both are shown or hidden together.
            this.lblUserLicenseType.Visible = manager.IsUserLicenceTypeModeSupported;
            this.cbUserLicenseType.Visible = this.lblUserLicenseType.Visible;
        }

        private void OnBrowseUser(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Opens an external help page through TrackingManager, tagged with the help campaign.
        /// </summary>
        private void OnContainedDatabaseUserHelp(object sender, EventArgs args)
        {
            TrackingManager.OpenUrl(@"https://docs.microsoft.com/en-us/sql/relational-databases/security/contained-database-users-making-your-database-portable", TrackingManager.CampaignHelp);
        }

        private void OnHelp(object sender, EventArgs args)
        {
            TrackingManager.OpenUrl(@"https://help.example/redirection/ab146cb2-b612-4f72-9b89-8c02757aafb0", TrackingManager.CampaignHelp);
        }

        /// <summary>
        /// Generic handler: it only re-evaluates control states and reports no change.
        /// </summary>
        private void OnChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        /// <summary>
        /// States are refreshed before the change is signalled, so any listener sees the checkbox
        /// sensitivities already updated.
        /// </summary>
        private void OnCanAddChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
            OptionChangeManager.SignalChanges(this, nameof(this.CanAdd), this.CanAdd);
        }

        private void OnCanEditChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
            OptionChangeManager.SignalChanges(this, nameof(this.CanEdit), this.CanEdit);
        }

        private void OnCanDeleteChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
            OptionChangeManager.SignalChanges(this, nameof(this.CanDelete), this.CanDelete);
        }

        /// <summary>
        /// Switching the type resets every right: Administrator and Write check all five boxes,
        /// while Read and Custom clear them, so a new Custom selection starts with nothing granted.
        /// </summary>
        private void OnUserTypeChanged(object sender, EventArgs args)
        {
            switch (this.CurrentUserType)
            {
                case UserType.Administrator:
                case UserType.Write:
                    this.CanAdd = true;
                    this.CanDelete = true;
                    this.CanEdit = true;
                    this.CanAddInRoot = true;
                    this.CanMove = true;
                    break;

                case UserType.Read:
                case UserType.Custom:
                    this.CanAdd = false;
                    this.CanDelete = false;
                    this.CanEdit = false;
                    this.CanAddInRoot = false;
                    this.CanMove = false;
                    break;
            }

            this.SetControlStates();
            // nameof(UserType) yields the plain string "UserType" as the change key.
            OptionChangeManager.SignalChanges(this, nameof(UserType), this.CurrentUserType);
        }

        private void OnAuthenticationType(object sender, EventArgs args)
        {
            this.SetControlStates();
            // Reports the newly selected authentication type under the key "ServerUserType".
            OptionChangeManager.SignalChanges(this, nameof(ServerUserType), this.CurrentAuthenticationType);
        }

        private void OnCreateDatabaseLoginSlashUser(object sender, EventArgs args)
        {
            this.SetControlStates();
            OptionChangeManager.SignalChanges(this, @"CreateDatabaseLoginSlashUser", this.chkCreateDatabaseLoginSlashUser.Active);
        }

        /// <summary>
        /// Keeps the existing password when the generator returns null or an empty string, for
        /// example when the dialog is closed without a result.
        /// </summary>
        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            string pwd = UIManager.ShowPasswordGenerator(true, null);

            this.txtPassword.Password = !string.IsNullOrEmpty(pwd) ? pwd : this.txtPassword.Password;
        }
    }
}
