/*
 * Tree view preferences page. The constructor fills two enum combo boxes (shortcut overlay mode
 * and jump display clue), selecting the saved value in each, and copies three focus and
 * drag-and-drop flags into check boxes. Save writes the check box states back to
 * OptionManager.Options and always returns true.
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
    public partial class TreeViewUserInterfacePreferencesView : BasePreferencesView, ISettingPage
    {
        #region Private Fields

        [Builder.Object] private ComboBox cbShortcutOverlay;
        [Builder.Object] private ListStore storeShortcutOverlay;
        [Builder.Object] private ComboBox cbJumpDisplayClue;
        [Builder.Object] private ListStore storeJumpDisplayClue;
        [Builder.Object] private CheckButton chkAutoFocusTabOnItemSelect;
        [Builder.Object] private CheckButton chkAutoFocusItemOnTabSelect;
        [Builder.Object] private CheckButton chkDisableDragAndDrop;

        #endregion

        #region Constructors

        public TreeViewUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder("/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Preferences/UserInterfacePreferences/TreeViewUserInterfacePreferencesView.cs"))
        {
        }

        private TreeViewUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("TreeViewUserInterfacePreferencesView"))
        {
            // Must run first so the combo, store and check box fields are set before they are
            // filled.
            builder.Autoconnect(this);
            
            BuilderHelper.Translate(this);
            Name = "treeView";
            Title = UIR.butTreeView;

            // The lambda marks the row to select. Only the enum value equal to the current option
            // returns true, so exactly that entry becomes active.
            EnumHelper.PopulateLocalized<ShortcutOverlayMode>
            (
                cbShortcutOverlay,
                shortcut => shortcut == OptionManager.Options.ShortcutOverlayMode
            );

            // Same pattern as above for the jump display clue enum, with the current option
            // deciding which row is active.
            EnumHelper.PopulateLocalized<JumpDisplayClue>
            (
                cbJumpDisplayClue,
                shortcut => shortcut == OptionManager.Options.JumpDisplayClue
            );
            
            chkAutoFocusTabOnItemSelect.Active = OptionManager.Options.AutoFocusTabOnItemSelect;
            chkAutoFocusItemOnTabSelect.Active = OptionManager.Options.AutoFocusItemOnTabSelect;
            chkDisableDragAndDrop.Active = OptionManager.Options.DisableDragAndDrop;
        }

        #endregion

        #region ISettingPage implementation

        /// <summary>
        /// Writes the three check box options and always returns true.
        /// </summary>
        public bool Save()
        {
            OptionManager.Options.AutoFocusTabOnItemSelect = chkAutoFocusTabOnItemSelect.Active;
            OptionManager.Options.AutoFocusItemOnTabSelect = chkAutoFocusItemOnTabSelect.Active;
            OptionManager.Options.DisableDragAndDrop = chkDisableDragAndDrop.Active;

            return true;
        }

        #endregion

    }
}
