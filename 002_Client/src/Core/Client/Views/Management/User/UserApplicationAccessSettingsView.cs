/*
 * Provides a settings page that edits one user's application access and time-based access rules.
 * The constructor builds the widgets from a Builder and fills them once from the user's custom
 * security object. SetControlStates then shows or hides parts of the page from the current user
 * type and the day and time combo selections. OptionChanged and OnChanged re-run SetControlStates
 * when the user type or a selection changes. Save reads the widgets back, writes the access flags,
 * and stores the custom security object as XML on the user.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Management.User
{
    public class UserApplicationAccessSettingsView : Grid, ISettingPage, IOptionChangeAware
    {
        /// <summary>
        /// Index of the model column that holds the enum value behind each combo entry; every combo
        /// read or search in this class uses it.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object] private readonly Frame frameApplicationAccess;
        [Builder.Object]
        private readonly Frame frameTimeBasedAccess;

        [Builder.Object]
        private readonly ScrolledWindow scrolledWindowAdmin;

        [Builder.Object]
        private readonly Box boxAdmin;

        [Builder.Object]
        private readonly Grid
            gridDays;

        [Builder.Object]
        private readonly Grid gridTime;

        [Builder.Object]
        private readonly Label
            lblSelectedTimezone;

        [Builder.Object]
        private readonly ComboBox cbHasAccessRDM;

        [Builder.Object]
        private readonly ComboBox cbHasAccessWebLogin;

        [Builder.Object]
        private readonly ComboBox cbDayOfWeek;

        [Builder.Object]
        private readonly ComboBox cbTimeOfDay;

        [Builder.Object]
        private readonly CheckButton
            chkMonday;

        [Builder.Object]
        private readonly CheckButton chkTuesday;

        [Builder.Object]
        private readonly CheckButton
            chkWednesday;

        [Builder.Object]
        private readonly CheckButton
            chkThursday;

        [Builder.Object]
        private readonly CheckButton
            chkFriday;

        [Builder.Object]
        private readonly CheckButton
            chkSaturday;

        [Builder.Object]
        private readonly CheckButton
            chkSunday;

        [Builder.Object]
        private readonly SpinButton
            spinStartHour;

        [Builder.Object]
        private readonly SpinButton spinStartMinute;

        [Builder.Object]
        private readonly SpinButton spinEndHour;

        [Builder.Object]
        private readonly SpinButton spinEndMinute;

        /// <summary>
        /// The entity that LoadSettings reads from and Save writes back into; Save changes it in
        /// place.
        /// </summary>
        private readonly UserEntity user;
        private readonly ISecurityManager manager;

        /// <summary>
        /// Rebuilt from the user by both LoadSettings and Save, so edits made through this field
        /// between those calls are not kept.
        /// </summary>
        private CustomSecurity customSecurity;
        /// <summary>
        /// Starts from IsAdministrator and is replaced by OptionChanged, so Save follows the latest
        /// type chosen elsewhere, not the stored flag.
        /// </summary>
        private UserType currentUserType;

        public UserApplicationAccessSettingsView(UserEntity user, ISecurityManager manager) : this(user, manager, BuilderHelper.CreateBuilder())
        {
        }

        private UserApplicationAccessSettingsView(UserEntity user, ISecurityManager manager, Builder builder) : base(
            builder.GetRawOwnedObject("MainWidget"))
        {
            // Autoconnect must run first: it fills the Builder.Object fields that Translate,
            // LoadSettings and SetControlStates all use.
            builder.Autoconnect(this);

            this.Translate();

            this.user = user;
            this.manager = manager;

            // Both fields and this user type must be set before LoadSettings, which reads them to
            // choose the initial access values.
            this.currentUserType = user.UserSecurity.IsAdministrator ? UserType.Admin : UserType.CustomUser;

            // This note lives in scrolledWindowAdmin, which SetControlStates shows only for
            // administrators.
            boxAdmin.Add(new InfoTextView { Text = UIResources.lblApplicationAccessAreOnlyAvailableIfTheUserIsNotAnAdministrator });

            this.LoadSettings();
            this.SetControlStates();
        }

        private PermissionRightValue CurrentHasAccessRDM
        {
            // Falls back to No when nothing is selected, so an empty combo counts as no access.
            get
            {
                return cbHasAccessRDM.GetActiveIter(out TreeIter iter)
                    ? (PermissionRightValue)cbHasAccessRDM.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE)
                    : PermissionRightValue.No;
            }
        }

        private PermissionRightValue CurrentHasAccessWebLogin
        {
            get
            {
                return cbHasAccessWebLogin.GetActiveIter(out TreeIter iter)
                    ? (PermissionRightValue)cbHasAccessWebLogin.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE)
                    : PermissionRightValue.No;
            }
        }

        private TimeBasedConnectionUsageDays CurrentDayOfWeek
        {
            // Falls back to AllTheTime when no entry is active.
            get
            {
                return cbDayOfWeek.GetActiveIter(out TreeIter iter)
                    ? (TimeBasedConnectionUsageDays)cbDayOfWeek.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE)
                    : TimeBasedConnectionUsageDays.AllTheTime;
            }
        }

        private TimeBasedConnectionUsageHours CurrentTimeOfDay
        {
            // Falls back to AllTheTimes when no entry is active.
            get
            {
                return cbTimeOfDay.GetActiveIter(out TreeIter iter)
                    ? (TimeBasedConnectionUsageHours)cbTimeOfDay.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE)
                    : TimeBasedConnectionUsageHours.AllTheTimes;
            }
        }

        /// <summary>
        /// Reading gives true only for Yes. Writing selects the Yes or No entry through
        /// SetPermissionRightValue.
        /// </summary>
        private bool CanAccessRDM
        {
            get => this.CurrentHasAccessRDM == PermissionRightValue.Yes;
            set => this.SetPermissionRightValue(this.cbHasAccessRDM, value);
        }

        private bool CanAccessWebLogin
        {
            get => this.CurrentHasAccessWebLogin == PermissionRightValue.Yes;
            set => this.SetPermissionRightValue(this.cbHasAccessWebLogin, value);
        }

        /// <summary>
        /// TimeSpan.ToString gives the "hh:mm:ss" form, e.g. hour 9 and minute 5 give "09:05:00";
        /// LoadSettings parses this text back.
        /// </summary>
        private string StartTime => new TimeSpan(this.spinStartHour.ValueAsInt, this.spinStartMinute.ValueAsInt, 0).ToString();
        private string EndTime => new TimeSpan(this.spinEndHour.ValueAsInt, this.spinEndMinute.ValueAsInt, 0).ToString();

        public bool Save()
        {
            // Fetches a fresh custom security object, so the saved XML holds only what this method
            // sets below plus what the object already carried.
            this.customSecurity = this.user.UserSecurity.GetCustomSecurityObject();

            UserType typeUser = this.currentUserType;

            // Administrators are always saved with both access flags set, whatever the combos
            // show.
            this.user.UserSecurity.HasAccessRDM = typeUser == UserType.Admin || this.CanAccessRDM;
            this.user.UserSecurity.HasAccessWebLogin = typeUser == UserType.Admin || this.CanAccessWebLogin;

            Days selectedDays = Days.None;
            // Day check boxes count only in SelectedDays mode; otherwise Days.None is stored. For
            // example, Monday and Friday ticked give Monday | Friday.
            if (this.CurrentDayOfWeek == TimeBasedConnectionUsageDays.SelectedDays)
            {
                if (chkMonday.Active)
                    selectedDays |= Days.Monday;
                if (chkTuesday.Active)
                    selectedDays |= Days.Tuesday;
                if (chkWednesday.Active)
                    selectedDays |= Days.Wednesday;
                if (chkThursday.Active)
                    selectedDays |= Days.Thursday;
                if (chkFriday.Active)
                    selectedDays |= Days.Friday;
                if (chkSaturday.Active)
                    selectedDays |= Days.Saturday;
                if (chkSunday.Active)
                    selectedDays |= Days.Sunday;
            }

            this.customSecurity.SelectedDayOfWeek = (int)selectedDays;

            this.customSecurity.TimeBasedUsageDays = this.CurrentDayOfWeek;
            this.customSecurity.TimeBasedUsageHours = this.CurrentTimeOfDay;

            // Start and end times are kept only in SelectedTimes mode. In other modes they are
            // cleared, and the next LoadSettings then shows 23:59 for both.
            if (this.CurrentTimeOfDay == TimeBasedConnectionUsageHours.SelectedTimes)
            {
                this.customSecurity.TimeBasedUsageStartTime = this.StartTime;
                this.customSecurity.TimeBasedUsageEndTime = this.EndTime;
            }
            else
            {
                this.customSecurity.TimeBasedUsageStartTime = string.Empty;
                this.customSecurity.TimeBasedUsageEndTime = string.Empty;
            }

            this.user.UserSecurity.CustomSecurity = this.customSecurity.ToXml();

            // Always reports success; this method has no validation that could fail.
            return true;
        }

        public void OptionChanged(string optionName, object option)
        {
            // Only the UserType option is handled; other names or value types are ignored. Combo
            // values are left alone, and only visibility and sensitivity change.
            if (optionName == nameof(UserType) && option is UserType userType)
            {
                this.currentUserType = userType;

                SetControlStates();
            }
        }

        private void LoadSettings()
        {
            UserType typeUser = this.currentUserType;

            this.customSecurity = this.user.UserSecurity.GetCustomSecurityObject();

            // NotSet and Inherit are passed to both access combos in this array, so the combos
            // work with Yes and No.
            PermissionRightValue[] valuetoExclude = new[]
            {
                PermissionRightValue.NotSet,
                PermissionRightValue.Inherit
            };

            cbHasAccessRDM.PopulateLocalized(v => v == PermissionRightValue.No, valuetoExclude);
            cbHasAccessWebLogin.PopulateLocalized(v => v == PermissionRightValue.No, valuetoExclude);

            // The lambda marks the stored TimeBasedUsageDays entry as the one to select.
            cbDayOfWeek.PopulateLocalized(v => v == this.customSecurity.TimeBasedUsageDays, new[]
            {
                TimeBasedConnectionUsageDays.AllTheTime,
                TimeBasedConnectionUsageDays.Workweek,
                TimeBasedConnectionUsageDays.Weekend
            });

            cbTimeOfDay.PopulateLocalized(v => v == this.customSecurity.TimeBasedUsageHours, new[]
            {
                TimeBasedConnectionUsageHours.AllTheTimes,
                TimeBasedConnectionUsageHours.Workhours,
                TimeBasedConnectionUsageHours.AfterHours
            });

            // Administrators are shown as having access even if the stored flags are false.
            this.CanAccessRDM = typeUser == UserType.Admin || this.user.UserSecurity.HasAccessRDM;
            this.CanAccessWebLogin = typeUser == UserType.Admin || this.user.UserSecurity.HasAccessWebLogin;

            this.lblSelectedTimezone.Text = ConnectionManager.DataSourceSettings.SelectedTimeZone.DisplayName;

            // SelectedDayOfWeek is read as a Days flag set, so each check box reflects its own
            // bit.
            Days dayselected = (Days)customSecurity.SelectedDayOfWeek;
            chkMonday.Active = dayselected.HasFlag(Days.Monday);
            chkTuesday.Active = dayselected.HasFlag(Days.Tuesday);
            chkWednesday.Active = dayselected.HasFlag(Days.Wednesday);
            chkThursday.Active = dayselected.HasFlag(Days.Thursday);
            chkFriday.Active = dayselected.HasFlag(Days.Friday);
            chkSaturday.Active = dayselected.HasFlag(Days.Saturday);
            chkSunday.Active = dayselected.HasFlag(Days.Sunday);


            // The stored value is parsed as a date/time and only its hour and minute are used. An
            // empty or unparsable string falls back to 23:59.
            if (DateTime.TryParse(customSecurity.TimeBasedUsageStartTime, out DateTime dt))
            {
                spinStartHour.Value = dt.Hour;
                spinStartMinute.Value = dt.Minute;
            }
            else
            {
                spinStartHour.Value = 23;
                spinStartMinute.Value = 59;
            }

            if (DateTime.TryParse(customSecurity.TimeBasedUsageEndTime, out dt))
            {
                spinEndHour.Value = dt.Hour;
                spinEndMinute.Value = dt.Minute;
            }
            else
            {
                spinEndHour.Value = 23;
                spinEndMinute.Value = 59;
            }
        }

        private void SetControlStates()
        {
            UserType typeUser = this.currentUserType;

            // The admin note is shown only for administrators. The access combos are greyed out
            // for them, and both frames are hidden.
            this.scrolledWindowAdmin.Visible = typeUser == UserType.Admin;
            this.cbHasAccessRDM.Sensitive = typeUser != UserType.Admin;
            this.cbHasAccessWebLogin.Sensitive = typeUser != UserType.Admin;
            // The frame also needs the security manager to report application-access support.
            this.frameApplicationAccess.Visible = typeUser != UserType.Admin && manager.IsApplicationAccessSupported;
            // Time-based access is shown only when the current data source supports it.
            this.frameTimeBasedAccess.Visible = typeUser != UserType.Admin && ConnectionManager.DataSource.SupportUserTimeBasedAccess;
            // The day check boxes and time spinners appear only in their "selected" modes,
            // matching the modes Save reads them in.
            this.gridDays.Visible = this.CurrentDayOfWeek == TimeBasedConnectionUsageDays.SelectedDays;
            this.gridTime.Visible = this.CurrentTimeOfDay == TimeBasedConnectionUsageHours.SelectedTimes;
        }

        private void SetPermissionRightValue(ComboBox combo, bool value)
        {
            // Without a ListStore model nothing is selected and the combo keeps its current entry.
            if (!(combo.Model is ListStore store))
                return;

            PermissionRightValue selectValue = value ? PermissionRightValue.Yes : PermissionRightValue.No;
            // Walks every row and activates each one whose value column equals Yes or No.
            // Returning false keeps the walk going, so if several rows match, the last one stays
            // active.
            store.Foreach((model, path, iter) =>
            {
                if (selectValue.Equals(model.GetValue(iter, COMBOBOX_COLUMN_VALUE)))
                {
                    combo.SetActiveIter(iter);
                }

                return false;
            });
        }

        /// <summary>
        /// Re-runs SetControlStates so that the day and time sections follow the combo selections;
        /// the widget connection is expected to come from the builder signals.
        /// </summary>
        private void OnChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
        
    }
}
