/*
 * Collects filter options for a user activity report: a logged user name, a date filter, a date
 * kind, and a start and end date picked from a calendar popover. The constructor first seeds a
 * last-seven-days range, fills both combo boxes from localized enum values chosen by saved
 * options, and then applies saved dates when they are non-null. The effective start and end come
 * from a helper service that combines the current date filter with the raw picked dates.
 * FilterOptions maps those into a LogFilter according to the date kind, and Ok writes the choices
 * back to the options.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Daldevel.Utils;
using Gtk;
using System;

namespace Client.Windows
{
    public class UserActivityReportOptionsWindow : BaseModalDialog
    {
        /// <summary>
        /// Model column holding the enum value in both combo boxes; both CurrentDateFilter and
        /// CurrentDateKind read it.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #region Widgets 

        [Builder.ObjectAttribute] private readonly Label lblTo;
        [Builder.ObjectAttribute] private readonly Entry txtLoggedUsername;
        [Builder.ObjectAttribute] private readonly ComboBox cbDateFilter;
        [Builder.ObjectAttribute] private readonly ComboBox cbDateKind;
        [Builder.ObjectAttribute] private readonly Button butStartDateTime;
        [Builder.ObjectAttribute] private readonly Button butEndDateTime;
        [Builder.ObjectAttribute] private readonly Button butOk;
        [Builder.ObjectAttribute] private readonly Calendar calDateSelection;
        [Builder.ObjectAttribute] private readonly Popover popOverDateSelection;

        #endregion

        /// <summary>
        /// Raw dates behind the two buttons. The private StartDate and EndDate getters pass these
        /// through the helper service together with the current filter.
        /// </summary>
        DateTime endDateTime;
        DateTime startDateTime;

        public UserActivityReportOptionsWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private UserActivityReportOptionsWindow(Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Seeds both raw dates first, so when a saved start or end date is null, the setter
            // skips it and this default stays.
            SetLastWeekFilter();

            EnumHelper.PopulateLocalized<DateFilter>(cbDateFilter, value => value == OptionManager.Options.UserAccessDateFilter);
            EnumHelper.PopulateLocalized<ConnectionLogGridDateKind>(cbDateKind, value => value == OptionManager.Options.UserAccessDateKind, new ConnectionLogGridDateKind[] { ConnectionLogGridDateKind.Unknown, ConnectionLogGridDateKind.Local });
            StartDate = OptionManager.Options.UserAccessStartDate;
            EndDate = OptionManager.Options.UserAccessEndDate;

            // Sets the button labels from the effective dates, which can differ from the raw ones
            // the setters just wrote.
            this.SetDateFilterValues();
        }

        #region Properties

        public LogFilter FilterOptions
        {
            get
            {
                // All four date fields are cleared, so only the pair that matches the date kind is
                // filled below.
                LogFilter returnValue = new LogFilter();
                returnValue.StartDate = null;
                returnValue.EndDate = null;
                returnValue.StartDateUTC = null;
                returnValue.EndDateUTC = null;

                returnValue.DateKind = CurrentDateKind;
                
                switch (returnValue.DateKind)
                {
                    case ConnectionLogGridDateKind.Local:
                        returnValue.StartDate = StartDate;
                        returnValue.EndDate = EndDate;
                        break;
                    // Universal converts the effective local dates to UTC, while Timestamp copies
                    // them into the UTC fields unconverted.
                    case ConnectionLogGridDateKind.Universal:
                        returnValue.StartDateUTC = DateUtils.ConvertLocalTimeToUtc(StartDate);
                        returnValue.EndDateUTC = DateUtils.ConvertLocalTimeToUtc(EndDate);
                        break;
                    case ConnectionLogGridDateKind.Timestamp:
                        returnValue.StartDateUTC = StartDate;
                        returnValue.EndDateUTC = EndDate;
                        break;
                    // Unknown leaves all four date fields null and sets only the user name.
                    case ConnectionLogGridDateKind.Unknown:
                        break;
                }
                
                returnValue.LoggedUserName = LoggedUserName;
                return returnValue;
            }
            set
            {
                // Walks the combo rows and selects the first whose value equals the incoming
                // DateKind; returning true stops the walk. If no row matches, the current
                // selection is left as it is.
                cbDateKind.Model.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is ConnectionLogGridDateKind dateKind)
                    {
                        if (value.DateKind != dateKind)
                            return false;

                        cbDateKind.SetActiveIter(iter);
                        return true;
                    }

                    return false;
                });

                // Reverse of the getter's mapping. A null date is ignored by the setters, so the
                // previous raw date and label remain.
                switch (value.DateKind)
                {
                    case ConnectionLogGridDateKind.Local:
                        StartDate = value.StartDate;
                        EndDate = value.EndDate;
                        break;
                    case ConnectionLogGridDateKind.Universal:
                        StartDate = DateUtils.ConvertUtcToLocalTime(value.StartDateUTC);
                        EndDate = DateUtils.ConvertUtcToLocalTime(value.EndDateUTC);
                        break;
                    case ConnectionLogGridDateKind.Timestamp:
                        StartDate = value.StartDateUTC;
                        EndDate = value.EndDateUTC;
                        break;
                    case ConnectionLogGridDateKind.Unknown:
                        break;
                }

                LoggedUserName = value.LoggedUserName;
            }
        }

        public string LoggedUserName
        {
            get => txtLoggedUsername.Text;
            set
            {
                // A non-empty name makes the entry read-only, and an empty one leaves it editable;
                // the Ok state is then recomputed.
                txtLoggedUsername.Text = value;
                txtLoggedUsername.IsEditable = string.IsNullOrEmpty(value);
                this.SetControlStates();
            }
        }

        private DateTime? EndDate
        {
            // The end date returned depends on the current filter; only the raw end date is passed
            // to the helper.
            get => BusinessManager.HelperService.GetEndDate(this.CurrentDateFilter, this.endDateTime);
            set
            {

                // A null value is ignored, keeping the previous raw date and label.
                if (value != null)
                {
                    endDateTime = value.Value;
                    butEndDateTime.Label = endDateTime.ToShortDateString();
                }
            }
        }

        private DateTime? StartDate
        {
            get => BusinessManager.HelperService.GetStartDate(this.CurrentDateFilter, this.startDateTime);
            set
            {
  
                if (value != null)
                {
                    startDateTime = value.Value;
                    butStartDateTime.Label = startDateTime.ToShortDateString();
                }
            }
        }
        
        private DateFilter CurrentDateFilter
        {
            get
            {
                // Falls back to Last7Days when no row is active.
                if (cbDateFilter.GetActiveIter(out TreeIter iter))
                    return (DateFilter)cbDateFilter.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                return DateFilter.Last7Days;
            }
        }

        private ConnectionLogGridDateKind CurrentDateKind
        {
            get
            {
                if (cbDateKind.GetActiveIter(out TreeIter iter))
                    return (ConnectionLogGridDateKind)cbDateKind.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                // Falls back to Timestamp when no date kind row is active, which FilterOptions
                // then treats as unconverted UTC fields.
                return ConnectionLogGridDateKind.Timestamp;
            }
        }

        #endregion

        #region Methods

        private void SaveOptions()
        {
            OptionManager.Options.UserAccessDateFilter = this.CurrentDateFilter;
            OptionManager.Options.UserAccessDateKind = this.CurrentDateKind;
            // Stores the effective dates from the helper rather than the raw picked ones.
            OptionManager.Options.UserAccessStartDate = this.StartDate;
            OptionManager.Options.UserAccessEndDate = this.EndDate;
        }

        private void SetControlStates()
        {
            // The date buttons and the "to" label are usable only with CustomDateRange. Ok
            // requires a non-empty user name, whatever filter is chosen.
            bool sensitive = this.CurrentDateFilter == DateFilter.CustomDateRange;
            this.butStartDateTime.Sensitive = sensitive;
            this.lblTo.Sensitive = sensitive;
            this.butEndDateTime.Sensitive = sensitive;
            this.butOk.Sensitive = !string.IsNullOrEmpty(this.txtLoggedUsername.Text);
        }

        private void SetDateFilterValues()
        {
            // Each getter call goes through the helper service, so each date is computed twice
            // here.
            if (this.StartDate.HasValue)
                this.butStartDateTime.Label = this.StartDate.Value.ToShortDateString();
            if (this.EndDate.HasValue)
                this.butEndDateTime.Label = this.EndDate.Value.ToShortDateString();
        }

        private void SetLastWeekFilter()
        {
            // Example: when opened at 10:00 on the 15th, the start becomes the 8th at 10:00 and
            // the end becomes the 15th at 10:00.
            this.StartDate = DateTime.Now.AddDays(-7);
            this.EndDate = DateTime.Now;
        }

        #endregion

        #region Events

        private void OnOk(object sender, EventArgs args)
        {
            // Options are saved before responding, so they already hold this dialog's choices when
            // the caller acts on Ok.
            SaveOptions();
            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnDateFilter(object sender, EventArgs args)
        {
            this.SetDateFilterValues();
            this.SetControlStates();
        }

        private void OnStartDate(object sender, EventArgs args)
        {
            // Presets the calendar to the raw start date. The popover is anchored to the start
            // button, and OnDaySelected reads that anchor to know which date to update.
            calDateSelection.Date = startDateTime;
            popOverDateSelection.RelativeTo = butStartDateTime;
            popOverDateSelection.Show();
        }

        private void OnEndDate(object sender, EventArgs args)
        {
            calDateSelection.Date = endDateTime;
            popOverDateSelection.RelativeTo = butEndDateTime;
            popOverDateSelection.Show();
        }

        private void OnDaySelected(object sender, EventArgs args)
        {
            // The popover anchor decides the target: the end button updates the end date, and any
            // other anchor updates the start date.
            if (popOverDateSelection.RelativeTo == butEndDateTime)
            {
                endDateTime = calDateSelection.Date;
                butEndDateTime.Label = endDateTime.ToShortDateString();
            }
            else
            {
                startDateTime = calDateSelection.Date;
                butStartDateTime.Label = startDateTime.ToShortDateString();
            }
            popOverDateSelection.Hide();
        }

        #endregion
    }

  
}
