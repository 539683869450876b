/*
 * Edits one EquivalentUrlItem as a FlowBox row with a URL field and a compare-type combo box. The
 * constructor copies the item's values into the widgets. Nothing is written back until Save is
 * called, which copies the edits into that same item instance.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Views.Controls {
    public class EquivalentUrlSettingsItem : Gtk.FlowBoxChild, ISettingPage {
        #region Variables
        [Gtk.Builder.Object] private readonly Gtk.Entry txtWebsite = null;
        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbCompareType = null;
        [Gtk.Builder.Object] private readonly Gtk.ListStore storeCompareType = null;
        #endregion

        #region Constructors
        /// <summary>
        /// The parameterless form edits a fresh EquivalentUrlItem, which can be reached afterwards
        /// through the EquivalentUrlItem property.
        /// </summary>
        public EquivalentUrlSettingsItem() : this(new EquivalentUrlItem(), BuilderHelper.CreateBuilder(@"Views/Controls/EquivalentUrlSettingsItem.cs")) { }
        public EquivalentUrlSettingsItem(EquivalentUrlItem equivalentUrlItem) : this(equivalentUrlItem, BuilderHelper.CreateBuilder(@"Views/Controls/EquivalentUrlSettingsItem.cs")) { }
        private EquivalentUrlSettingsItem(EquivalentUrlItem equivalentUrlItem, Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainView")) {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            EquivalentUrlItem = equivalentUrlItem;
            txtWebsite.Text = equivalentUrlItem.Url;

            EnumHelper.PopulateLocalized<BrowserExtensionLinkerCompareType>(cbCompareType, value => value == equivalentUrlItem.CompareType);
        }
        #endregion

        #region Daldevel.RemoteDesktopManager.Business.EquivalentUrlItem
        public EquivalentUrlItem EquivalentUrlItem {
            get;
        }
        #endregion

        public bool Save() {
            // With no combo row chosen, Save returns false and leaves both Url and CompareType
            // unchanged.
            if (!cbCompareType.GetActiveIter(out Gtk.TreeIter iter)) {
                return false;
            }

            EquivalentUrlItem.Url = txtWebsite.Text;
            // Column 1 of the store must hold the enum value, since the cast fails otherwise.
            EquivalentUrlItem.CompareType = (BrowserExtensionLinkerCompareType)storeCompareType.GetValue(iter, 1);

            return true;
        }

        private void OnDelete(object sender, EventArgs args) {
            // Removes this row only when it sits directly in a FlowBox; otherwise nothing happens.
            if (Parent is Gtk.FlowBox flowBox) {
                flowBox.Remove(this);
            }
        }
    }
}
