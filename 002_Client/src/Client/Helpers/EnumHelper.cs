using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Helpers
{
    /// <summary>
    /// Fills combo boxes with values (an enum's, or a list's): column 0 holds the text shown, column 1 the value.
    /// </summary>
    public static class EnumHelper
    {
        #region Constants
        private const int COLUMN_TEXT = 0;
        private const string ManagedValueTypeName = "GtkSharpValue";
        #endregion

        #region Methods
        /// <summary>
        /// Calls the action with every value of the enum and its text, in the enum's order.
        /// </summary>
        public static void EachLocalizedValue<T>(Action<T, string> action)
        {
            foreach (T value in Enum.GetValues(typeof(T)).Cast<T>())
            {
                action(value, LocalizationManager.GetEnumText(value));
            }
        }

        /// <summary>
        /// Fills the combo box with the enum's values, less the excluded ones, and selects the first value for which isSelected holds.
        /// </summary>
        public static void PopulateLocalized<T>(this Gtk.ComboBox comboBox, Func<T, bool> isSelected, IEnumerable<T> excludedValues = null, IDictionary<T, string> localizations = null)
        {
            PopulateLocalizedFromList(comboBox, Enum.GetValues(typeof(T)).Cast<T>().Distinct(), isSelected, excludedValues, localizations);
        }

        /// <summary>
        /// Fills the combo box with the enum's values, less the ones listed after the selection test.
        /// </summary>
        public static void PopulateLocalized<T>(this Gtk.ComboBox comboBox, Func<T, bool> isSelected, T excludedValue, params T[] moreExcludedValues)
        {
            PopulateLocalized(comboBox, isSelected, new[] { excludedValue }.Concat(moreExcludedValues ?? new T[0]));
        }

        /// <summary>
        /// Fills the combo box with the given values, less the excluded ones, each with its localized text
        /// (the one the localizations give, else the enum's text), and selects the first value for which isSelected holds.
        /// </summary>
        public static void PopulateLocalizedFromList<T>(this Gtk.ComboBox comboBox, IEnumerable<T> values, Func<T, bool> isSelected, IEnumerable<T> excludedValues = null, IDictionary<T, string> localizations = null)
        {
            Populate(comboBox, values, isSelected, excludedValues, value => localizations != null && localizations.TryGetValue(value, out string text) ? text : LocalizationManager.GetEnumText(value));
        }

        /// <summary>
        /// Fills the combo box with the given values, shown as they are, and selects the first value for which isSelected holds.
        /// </summary>
        public static void PopulateFromList<T>(this Gtk.ComboBox comboBox, IEnumerable<T> values, Func<T, bool> isSelected)
        {
            Populate(comboBox, values, isSelected, null, value => Convert.ToString(value));
        }

        private static void Populate<T>(Gtk.ComboBox comboBox, IEnumerable<T> values, Func<T, bool> isSelected, IEnumerable<T> excludedValues, Func<T, string> getText)
        {
            var excluded = new HashSet<T>(excludedValues ?? Enumerable.Empty<T>());
            var store = comboBox.Model as Gtk.ListStore;
            Gtk.TreeIter? selectedIter = null;

            if (store != null && store.NColumns >= 2 && store.GetColumnType(COLUMN_TEXT) == GLib.GType.String && store.GetColumnType(1).ToString() == ManagedValueTypeName)
            {
                store.Clear();
            }
            else
            {
                store = new Gtk.ListStore(typeof(string), typeof(object));
            }

            foreach (T value in values ?? Enumerable.Empty<T>())
            {
                if (excluded.Contains(value))
                {
                    continue;
                }

                Gtk.TreeIter iter = store.AppendValues(getText(value), value);

                if (selectedIter == null && isSelected != null && isSelected(value))
                {
                    selectedIter = iter;
                }
            }

            comboBox.Model = store;

            if (comboBox.HasEntry)
            {
                comboBox.EntryTextColumn = COLUMN_TEXT;
            }
            else
            {
                comboBox.Clear();
                var renderer = new Gtk.CellRendererText();
                comboBox.PackStart(renderer, true);
                comboBox.AddAttribute(renderer, "text", COLUMN_TEXT);
            }

            if (selectedIter.HasValue)
            {
                comboBox.SetActiveIter(selectedIter.Value);
            }
            else
            {
                comboBox.Active = -1;
            }
        }
        #endregion

        #region Typed overloads
        // A lambda alone (value => value == setting) gives the compiler no type to infer T from: these name the enum.
        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<DefaultBoolean, bool> isSelected, IEnumerable<DefaultBoolean> excludedValues = null)
        {
            PopulateLocalized<DefaultBoolean>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<InternetProtocol, bool> isSelected, IEnumerable<InternetProtocol> excludedValues = null)
        {
            PopulateLocalized<InternetProtocol>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<UserType, bool> isSelected, IEnumerable<UserType> excludedValues = null)
        {
            PopulateLocalized<UserType>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<UserLicenceTypeMode, bool> isSelected, IEnumerable<UserLicenceTypeMode> excludedValues = null)
        {
            PopulateLocalized<UserLicenceTypeMode>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<TelnetTerminalDnsLookupType, bool> isSelected, IEnumerable<TelnetTerminalDnsLookupType> excludedValues = null)
        {
            PopulateLocalized<TelnetTerminalDnsLookupType>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<TelnetTerminalProxyType, bool> isSelected, IEnumerable<TelnetTerminalProxyType> excludedValues = null)
        {
            PopulateLocalized<TelnetTerminalProxyType>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<TerminalAutoWrap, bool> isSelected, IEnumerable<TerminalAutoWrap> excludedValues = null)
        {
            PopulateLocalized<TerminalAutoWrap>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<TerminalBackspaceKeyMode, bool> isSelected, IEnumerable<TerminalBackspaceKeyMode> excludedValues = null)
        {
            PopulateLocalized<TerminalBackspaceKeyMode>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<TerminalCursorBlink, bool> isSelected, IEnumerable<TerminalCursorBlink> excludedValues = null)
        {
            PopulateLocalized<TerminalCursorBlink>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<TerminalCursorKeyMode, bool> isSelected, IEnumerable<TerminalCursorKeyMode> excludedValues = null)
        {
            PopulateLocalized<TerminalCursorKeyMode>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<TerminalCursorType, bool> isSelected, IEnumerable<TerminalCursorType> excludedValues = null)
        {
            PopulateLocalized<TerminalCursorType>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<TerminalEncoding, bool> isSelected, IEnumerable<TerminalEncoding> excludedValues = null)
        {
            PopulateLocalized<TerminalEncoding>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<TerminalFunctionKeysMode, bool> isSelected, IEnumerable<TerminalFunctionKeysMode> excludedValues = null)
        {
            PopulateLocalized<TerminalFunctionKeysMode>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<TerminalHomeEndKeyMode, bool> isSelected, IEnumerable<TerminalHomeEndKeyMode> excludedValues = null)
        {
            PopulateLocalized<TerminalHomeEndKeyMode>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<TerminalKeypadMode, bool> isSelected, IEnumerable<TerminalKeypadMode> excludedValues = null)
        {
            PopulateLocalized<TerminalKeypadMode>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<TerminalLocalEcho, bool> isSelected, IEnumerable<TerminalLocalEcho> excludedValues = null)
        {
            PopulateLocalized<TerminalLocalEcho>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<TerminalLogMode, bool> isSelected, IEnumerable<TerminalLogMode> excludedValues = null)
        {
            PopulateLocalized<TerminalLogMode>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<TerminalLogOverwriteMode, bool> isSelected, IEnumerable<TerminalLogOverwriteMode> excludedValues = null)
        {
            PopulateLocalized<TerminalLogOverwriteMode>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<TerminalSize, bool> isSelected, IEnumerable<TerminalSize> excludedValues = null)
        {
            PopulateLocalized<TerminalSize>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<ContactMode, bool> isSelected, IEnumerable<ContactMode> excludedValues = null)
        {
            PopulateLocalized<ContactMode>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<DisplayMonitor, bool> isSelected, IEnumerable<DisplayMonitor> excludedValues = null)
        {
            PopulateLocalized<DisplayMonitor>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<Gender, bool> isSelected, IEnumerable<Gender> excludedValues = null)
        {
            PopulateLocalized<Gender>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<VendorMode, bool> isSelected, IEnumerable<VendorMode> excludedValues = null)
        {
            PopulateLocalized<VendorMode>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<VNCCursorMode, bool> isSelected, IEnumerable<VNCCursorMode> excludedValues = null)
        {
            PopulateLocalized<VNCCursorMode>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<VNCEncoding, bool> isSelected, IEnumerable<VNCEncoding> excludedValues = null)
        {
            PopulateLocalized<VNCEncoding>(comboBox, isSelected, excludedValues);
        }

        public static void PopulateLocalized(Gtk.ComboBox comboBox, Func<VNCSelectDisplayMode, bool> isSelected, IEnumerable<VNCSelectDisplayMode> excludedValues = null)
        {
            PopulateLocalized<VNCSelectDisplayMode>(comboBox, isSelected, excludedValues);
        }
        #endregion
    }
}
