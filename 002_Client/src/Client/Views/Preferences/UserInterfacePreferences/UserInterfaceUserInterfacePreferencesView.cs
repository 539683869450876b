/*
 * User interface preferences page for language, theme and password masking. The constructor fills
 * the language and theme list stores and selects the current value in each. It records the theme
 * in force when the page opened, then runs both change handlers once. Those handlers show a notice
 * label whenever the selection differs from what the running application started with. Save writes
 * the selected culture name, theme and mask flag back to OptionManager.Options.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System;
using UIR = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public partial class UserInterfaceUserInterfacePreferencesView : BasePreferencesView, ISettingPage
    {
        #region Private Fields

        [Builder.Object] private Label txtThemeChanges;
        [Builder.Object] private Label txtLanguageChanges;
        [Builder.Object] private ComboBox cbLanguages;
        [Builder.Object] private ComboBox cbTheme;
        [Builder.Object] private CheckButton chkMaskThePassword;
        [Builder.Object] private ListStore languageStore;
        [Builder.Object] private ListStore themeStore;

        /// <summary>
        /// Theme in force when the page opened, used to decide whether the theme-change notice is
        /// shown. It is set only when a listed theme matches the saved option; otherwise it stays
        /// at the enum's zero value.
        /// </summary>
        private LinuxUITheme initialLinuxTheme;

        #endregion

        #region Constructors

        public UserInterfaceUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Preferences/UserInterfacePreferences/UserInterfaceUserInterfacePreferencesView.cs"))
        {
        }

        private UserInterfaceUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("UserInterfaceUserInterfacePreferencesView"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            Name = "userInterface";
            Title = UIR.butUserInterface;

            // languages
            foreach (var li in LocalizationManager.LanguageInfos)
            {
                // Column 0 holds the display text and column 1 holds the LanguageInfo object. If
                // the store is null, the iterator falls back to TreeIter.Zero.
                var iter = languageStore?.AppendValues(li.ToString(), li) ?? Gtk.TreeIter.Zero;

                // Selects the row whose culture name equals the language currently in use.
                if (li.CultureName == LocalizationManager.CurrentLanguage)
                {
                    cbLanguages.SetActiveIter(iter);
                }
            }

            // theme

            EnumHelper.EachLocalizedValue<LinuxUITheme>((theme,value) =>
            {
                // Column 0 is the localized label and column 1 is the LinuxUITheme value;
                // OnThemeChange and Save read column 1.
                var iter = themeStore.AppendValues(value, theme);

                if (theme == OptionManager.Options.LinuxTheme)
                {
                    cbTheme.SetActiveIter(iter);
                    initialLinuxTheme = OptionManager.Options.LinuxTheme;
                }
            });

            // Sets the initial visibility of both notice labels from the selections made above;
            // the sender and event arguments are not used.
            OnLanguageChange(null, null);
            OnThemeChange(null, null);

            chkMaskThePassword.Active = OptionManager.Options.SaveViewPasswordMaskPasswordState;
        }

        #endregion

        #region ISettingPage implementation

        /// <summary>
        /// Options are changed only for combos that have an active row. Always returns true.
        /// </summary>
        public bool Save()
        {
            if (cbLanguages.GetActiveIter(out var langIter))
            {
                // Column 1 holds the LanguageInfo object appended in the constructor.
                var languageInfo = (LocalizationManager.LanguageInfo)languageStore.GetValue(langIter, 1);
                OptionManager.Options.CurrentLanguage = languageInfo.CultureName;
            }

            if (cbTheme.GetActiveIter(out var themeIter))
            {
                OptionManager.Options.LinuxTheme = (LinuxUITheme)themeStore.GetValue(themeIter, 1);
            }

            OptionManager.Options.SaveViewPasswordMaskPasswordState = chkMaskThePassword.Active;

            return true;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Shows the theme notice only when the selected theme differs from the one recorded at
        /// construction. Choosing the original theme again hides the notice.
        /// </summary>
        private void OnThemeChange(object sender, EventArgs args)
        {
            if (cbTheme.GetActiveIter(out var themeIter))
            {
                txtThemeChanges.Visible = initialLinuxTheme != (LinuxUITheme)themeStore.GetValue(themeIter, 1);
            }
        }

        private void OnLanguageChange(object sender, EventArgs args)
        {
            if (cbLanguages.GetActiveIter(out var langIter))
            {
                var languageInfo = (LocalizationManager.LanguageInfo)languageStore.GetValue(langIter, 1);
                // Compares normalized culture names, so a selection that resolves to the culture
                // the application started with hides the notice.
                txtLanguageChanges.Visible = LocalizationManager.CreateCultureInfo(languageInfo.CultureName).Name != LocalizationManager.InitialCultureInfo.Name;
            }
        }

        #endregion
    }
}
