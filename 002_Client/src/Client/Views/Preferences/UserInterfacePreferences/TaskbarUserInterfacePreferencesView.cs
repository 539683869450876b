/*
 * Tray icon and taskbar preferences page. The constructor selects the saved visibility modes in
 * two enum combo boxes and mirrors about a dozen tray-menu and window-behaviour flags into check
 * boxes. Save writes every control back to OptionManager.Options, then refreshes the tray
 * indicator so the new settings take effect at once. Each check box corresponds to exactly one
 * option, both on load and on save.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Managers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIR = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public partial class TaskbarUserInterfacePreferencesView : BasePreferencesView, ISettingPage
    {
        /// <summary>
        /// Column of the list stores that holds the UIElementVisibility value, used when Save reads
        /// the active rows.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;
        
        #region Private Fields

        [Builder.Object] private ComboBox cbTrayiconVisibility;
        /// <summary>
        /// Backing models of the two visibility combos; Save reads the selected values from these
        /// stores directly.
        /// </summary>
        [Builder.Object] private ListStore storeTrayiconVisibility;

        [Builder.Object] private ComboBox cbTaskbarVisibility;
        [Builder.Object] private ListStore storeTaskbarVisibility;

        [Builder.Object] private CheckButton chkMinimizeOnClose;
        [Builder.Object] private CheckButton chkAlwaysRestoreWhenOpeningExternal;
        [Builder.Object] private CheckButton chkTrayiconIncludeSessions;
        [Builder.Object] private CheckButton chkTrayiconIncludeOpenedSessions;
        [Builder.Object] private CheckButton chkTrayiconIncludeAdhocRDP;
        [Builder.Object] private CheckButton chkTrayiconIncludeRestore;
        [Builder.Object] private CheckButton chkTrayiconIncludeMaximize;
        [Builder.Object] private CheckButton chkTrayiconIncludeDataSources;
        [Builder.Object] private CheckButton chkTrayiconIncludeVaults;
        [Builder.Object] private CheckButton chkTrayiconIncludeQuickConnect;
        [Builder.Object] private CheckButton chkTrayiconIncludeExternalTools;
        [Builder.Object] private CheckButton chkTrayiconIncludeMostRecentlyUsed;
        [Builder.Object] private CheckButton chkTrayiconIncludePlayList;
        [Builder.Object] private CheckButton chkShowOnlyFavoriteInTrayIcon;
        [Builder.Object] private CheckButton chkShowCredentialInTrayicon;

        #endregion

        #region Constructors

        public TaskbarUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Preferences/UserInterfacePreferences/TaskbarUserInterfacePreferencesView.cs"))
        {
        }

        private TaskbarUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("TaskbarUserInterfacePreferencesView"))
        {
            // Fills the widget and store fields; everything below depends on them.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            Name = "taskbar";
            Title = UIR.butTrayiconTaskbar;

            // Both combos list every UIElementVisibility value and select the one that matches the
            // saved option. The same enum serves the taskbar and the tray icon.
            EnumHelper.PopulateLocalized<UIElementVisibility>(cbTaskbarVisibility, value => value == OptionManager.Options.TaskbarVisibility);
            EnumHelper.PopulateLocalized<UIElementVisibility>(cbTrayiconVisibility, value => value == OptionManager.Options.TrayiconVisibility);
            chkMinimizeOnClose.Active = OptionManager.Options.MinimizeOnClose;
            chkShowOnlyFavoriteInTrayIcon.Active = OptionManager.Options.ShowOnlyFavoriteInTrayIcon;
            chkShowCredentialInTrayicon.Active = OptionManager.Options.ShowCredentialInTrayIcon;
            chkTrayiconIncludeAdhocRDP.Active = OptionManager.Options.TrayiconIncludeAdhocRDP;
            chkTrayiconIncludeMaximize.Active = OptionManager.Options.TrayiconIncludeMaximize;
            chkTrayiconIncludeOpenedSessions.Active = OptionManager.Options.TrayiconIncludeOpenedSessions;
            chkTrayiconIncludeRestore.Active = OptionManager.Options.TrayiconIncludeRestore;
            chkTrayiconIncludeSessions.Active = OptionManager.Options.TrayiconIncludeSessions;
            chkTrayiconIncludeDataSources.Active = OptionManager.Options.TrayiconIncludeDataSources;
            chkTrayiconIncludeVaults.Active = OptionManager.Options.TrayiconIncludeVaults;
            chkTrayiconIncludeQuickConnect.Active = OptionManager.Options.TrayiconIncludeQuickConnect;
            chkTrayiconIncludeExternalTools.Active = OptionManager.Options.TrayiconIncludeExternalTools;
            // The "most recently used" check box corresponds to the TrayiconIncludeMRU option.
            chkTrayiconIncludeMostRecentlyUsed.Active = OptionManager.Options.TrayiconIncludeMRU;
            chkTrayiconIncludePlayList.Active = OptionManager.Options.TrayiconIncludePlayList;
            chkAlwaysRestoreWhenOpeningExternal.Active = OptionManager.Options.AlwaysRestoreWhenOpeningExternal;
        }

        #endregion

        #region ISettingPage implementation

        /// <summary>
        /// Writes every control to the options and always returns true. After all values are
        /// written, the tray indicator is refreshed.
        /// </summary>
        public bool Save()
        {
            // If neither combo has an active row, the matching visibility option keeps its
            // previous value rather than being reset.
            if (cbTaskbarVisibility.GetActiveIter(out var taskbarIter))
            {
                OptionManager.Options.TaskbarVisibility = (UIElementVisibility)storeTaskbarVisibility.GetValue(taskbarIter, COMBOBOX_COLUMN_VALUE);
            }

            if (cbTrayiconVisibility.GetActiveIter(out var trayIter))
            {
                OptionManager.Options.TrayiconVisibility = (UIElementVisibility)storeTrayiconVisibility.GetValue(trayIter, COMBOBOX_COLUMN_VALUE);

            }

            OptionManager.Options.ShowOnlyFavoriteInTrayIcon = chkShowOnlyFavoriteInTrayIcon.Active;
            OptionManager.Options.ShowCredentialInTrayIcon = chkShowCredentialInTrayicon.Active;
            OptionManager.Options.TrayiconIncludeAdhocRDP = chkTrayiconIncludeAdhocRDP.Active;
            OptionManager.Options.TrayiconIncludeMaximize = chkTrayiconIncludeMaximize.Active;
            OptionManager.Options.TrayiconIncludeOpenedSessions = chkTrayiconIncludeOpenedSessions.Active;
            OptionManager.Options.TrayiconIncludeRestore = chkTrayiconIncludeRestore.Active;
            OptionManager.Options.TrayiconIncludeSessions = chkTrayiconIncludeSessions.Active;
            OptionManager.Options.TrayiconIncludeDataSources = chkTrayiconIncludeDataSources.Active;
            OptionManager.Options.TrayiconIncludeVaults = chkTrayiconIncludeVaults.Active;
            OptionManager.Options.TrayiconIncludeQuickConnect = chkTrayiconIncludeQuickConnect.Active;
            OptionManager.Options.TrayiconIncludeExternalTools = chkTrayiconIncludeExternalTools.Active;
            OptionManager.Options.TrayiconIncludeMRU = chkTrayiconIncludeMostRecentlyUsed.Active;
            OptionManager.Options.TrayiconIncludePlayList = chkTrayiconIncludePlayList.Active;
            OptionManager.Options.AlwaysRestoreWhenOpeningExternal = chkAlwaysRestoreWhenOpeningExternal.Active;
            OptionManager.Options.MinimizeOnClose = chkMinimizeOnClose.Active;

            // Runs last, so the indicator is rebuilt from the options that were just saved.
            TrayiconManager.RefreshIndicator();
            
            return true;
        }

        #endregion
    }
}
