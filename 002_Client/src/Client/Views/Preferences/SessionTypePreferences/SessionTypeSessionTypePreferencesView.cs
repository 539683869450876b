/*
 * Shows the options for how duplicated entries get their suffix and writes them back to
 * OptionManager.Options. The constructor loads the enum choices and saved text values into the
 * widgets, then hides whichever text entry does not apply to the selected method. Changing the
 * method repeats that visibility step. Save checks the start-at format first and writes nothing if
 * the check fails, so the caller can keep the page open.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System;
using System.Text.RegularExpressions;
using UIR = Daldevel.RemoteDesktopManager.Properties.UIResources;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Preferences.SessionTypePreferences
{
    public partial class SessionTypeSessionTypePreferencesView : BasePreferencesView, ISettingPage
    {
        /// <summary>
        /// Index of the model column that holds the enum value; the selected method is read from
        /// this column.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #region Private Fields

        [Builder.Object] private ComboBox cbDuplicateEntrySuffixMethod;
        [Builder.Object] private Label lblSuffix;
        [Builder.Object] private Label lblStartAtNumberFormat;
        [Builder.Object] private Entry txtDuplicateEntrySuffix;
        [Builder.Object] private Entry txtStartAtFormat;

        #endregion

        #region Constructors

        /// <summary>
        /// Public entry point; it builds the widget tree and hands the builder to the private
        /// constructor.
        /// </summary>
        public SessionTypeSessionTypePreferencesView() : this(BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Preferences/SessionTypePreferences/SessionTypeSessionTypePreferencesView.cs"))
        {
        }

        private SessionTypeSessionTypePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Fills the [Builder.Object] fields, so no widget field may be used before this call.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            Name = "sessionType";
            Title = UIR.butTypes;

            // Loading must come before SetControlStates, because visibility depends on the method
            // that LoadSettings selects in the combo.
            LoadSettings();
            SetControlStates();
        }

        #endregion

        #region ISettingPage implementation

        /// <summary>
        /// Returns false without changing any option when IsValid fails; IsValid has already shown
        /// the error message at that point.
        /// </summary>
        public bool Save()
        {
            if (!IsValid())
            {
                return false;
            }

            OptionManager.Options.DuplicateEntrySuffixMethod = CurrentDuplicationEntrySuffixMethod;
            OptionManager.Options.DuplicateEntrySuffix = txtDuplicateEntrySuffix.Text;
            OptionManager.Options.DuplicateEntryStartAtFormat = txtStartAtFormat.Text;

            return true;
        }

        #endregion

        /// <summary>
        /// Reads the enum from the active combo row; every other method gets the current method
        /// through this property.
        /// </summary>
        private DuplicateEntrySuffixMethod CurrentDuplicationEntrySuffixMethod
        {
            get
            {
                if (cbDuplicateEntrySuffixMethod.GetActiveIter(out var iter))
                {
                    return (DuplicateEntrySuffixMethod)cbDuplicateEntrySuffixMethod.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }
                // When no row is active, this is the enum's zero value, so IsValid and
                // SetControlStates treat that value as the current method.
                return default;
            }
        }

        /// <summary>
        /// Only the start-at format is checked, and only when the method is not UseSuffix, because
        /// that is the only case where the field is visible. The free suffix text is never checked.
        /// </summary>
        private bool IsValid()
        {
            if (CurrentDuplicationEntrySuffixMethod == DuplicateEntrySuffixMethod.UseSuffix)
            {
                return true;
            }
            if (! ValidateSuffix(txtStartAtFormat.Text))
            {
                UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.DuplicateStartAtNumberFormatIsNotValid);
                return false;
            }
            return true;
        }

        private void LoadSettings()
        {
            // Adds each localized enum value to the combo and selects the one equal to the saved
            // method.
            EnumHelper.PopulateLocalized<DuplicateEntrySuffixMethod>
            (
                cbDuplicateEntrySuffixMethod,
                value => value == OptionManager.Options.DuplicateEntrySuffixMethod
            );

            txtDuplicateEntrySuffix.Text = OptionManager.Options.DuplicateEntrySuffix;
            txtStartAtFormat.Text = OptionManager.Options.DuplicateEntryStartAtFormat;
        }

        /// <summary>
        /// Shows only the text field that applies: the suffix entry for UseSuffix, and the start-at
        /// number format for every other method.
        /// </summary>
        private void SetControlStates()
        {
            var useSuffix = CurrentDuplicationEntrySuffixMethod == DuplicateEntrySuffixMethod.UseSuffix;

            txtDuplicateEntrySuffix.Visible = useSuffix;
            lblSuffix.Visible = useSuffix;

            txtStartAtFormat.Visible = !useSuffix;
            lblStartAtNumberFormat.Visible = !useSuffix;
        }

        /// <summary>
        /// Accepts the text only if it contains at least one digit. For example, "Copy 01" passes,
        /// while "Copy" and "" fail.
        /// </summary>
        private bool ValidateSuffix(string suffix)
        {
            if (String.IsNullOrEmpty(suffix))
            {
                return false;
            }

            // RightToLeft finds the last run of digits. When there is no match, Value is the empty
            // string, so the result is false.
            return !String.IsNullOrEmpty(Regex.Match(suffix, @"\d+", RegexOptions.RightToLeft).Value);
        }

        #region Event Handler

        /// <summary>
        /// Recomputes widget visibility whenever the selected method changes.
        /// </summary>
        private void OnMethodChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        #endregion
    }
}
