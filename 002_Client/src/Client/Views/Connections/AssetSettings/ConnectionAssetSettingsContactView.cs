/*
 * Lets the user choose how a connection's contact is given: either its own contact details or a
 * link to another contact entry. The mode combo sets the isViewMode flag, and SetControlStates
 * then shows either the linked-contact widgets and the reference info view, or the connection's
 * own info view. The contact combo is filled from the current UI engine's contacts. Choosing a
 * contact, in the combo or through the browse dialog, reloads the reference view. Save commits
 * both info views before it writes the mode and the link ID into the connection's meta
 * information.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.ViewModels.Connections.AssetSettings;
using Client.Views.Connections.ContactSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;

namespace Client.Views.Connections.AssetSettings
{
    /// <inheritdoc cref="Gtk.Grid" />
    /// <summary>
    /// Represents the ConnectionAssetSettingsContactView.
    /// </summary>
    public class ConnectionAssetSettingsContactView : Gtk.Grid, ISettingPage
    {
        /// <summary>
        /// Package box containing the InformationContactView
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.Box boxInfoContact;

        /// <summary>
        /// Combo box of the contact mode for this connection
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbContactMode;

        /// <summary>
        /// Combo box allowing to link an existing contact
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbContactList;

        /// <summary>
        /// Browse button that allows to select a link contact
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.Button butBrowseContactList;

        /// <summary>
        /// Connection being edited; when it is null, loading is skipped and Save returns false.
        /// </summary>
        private readonly Connection connection;

        /// <summary>
        /// True while the selected mode is ContactMode.View; only OnContactModeChanged sets it, and
        /// Save, the list handler and the browse handler read it.
        /// </summary>
        private bool isViewMode;

        /// <summary>
        /// Container used to display the contact info of this connection
        /// </summary>
        private InformationContactView defaultInfoContact;

        /// <summary>
        /// Container used to display the contact info associated to this connection
        /// </summary>
        private InformationContactView referenceInfoContact;

        /// <inheritdoc />
        public ConnectionAssetSettingsContactView(Connection connection)
            : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionAssetSettingsContactView(Connection connection, Gtk.Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Autoconnect fills the builder-bound fields, so it must run before boxInfoContact is
            // used below.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;
            defaultInfoContact = new InformationContactView(this.connection, false);
            // The reference view starts with no connection; OnContactListChanged loads the
            // selected contact into it later.
            referenceInfoContact = new InformationContactView(null, true);
            boxInfoContact.Add(defaultInfoContact);
            boxInfoContact.Add(referenceInfoContact);

            LoadSettings();
        }

        /// <inheritdoc />
        public bool Save()
        {
            // Without a connection or the CanViewInformations right, nothing is written and the
            // page reports failure.
            if (connection == null || !SecurityManager.CanViewInformations)
            {
                return false;
            }

            // Both info views are saved before the mode and link ID are written; if either fails,
            // Save returns false and the meta information keeps its old mode and link.
            if (!referenceInfoContact.Save())
            {
                return false;
            }

            if (!defaultInfoContact.Save())
            {
                return false;
            }

            connection.MetaInformation.ContactMode = GetContactMode();
            // Example: in View mode with contact X selected, ContactLinkID becomes X's ID string;
            // in View mode with no selection it becomes null; in any other mode it is set to an
            // empty string.
            connection.MetaInformation.ContactLinkID = isViewMode ? GetContactList()?.ID.ToString() : string.Empty;

            return true;
        }

        /// <inheritdoc />
        public void SetViewMode()
        {
            defaultInfoContact.SetViewMode();
            referenceInfoContact.SetViewMode();
        }

        private void LoadSettings()
        {
            if (connection == null || !SecurityManager.CanViewInformations)
            {
                return;
            }

            FillContactMode();
            FillContactList();
        }

        private void FillContactMode()
        {
            // Fills the combo with localized enum values and preselects the one equal to the
            // connection's stored ContactMode.
            EnumHelper.PopulateLocalized(cbContactMode, value => value == connection.MetaInformation.ContactMode);
        }

        private void FillContactList()
        {
            // Column 0 holds the display name and column 1 the contact object, which
            // GetContactList and SelectContact read back; the stored link is reselected by
            // comparing each contact ID's string form with ContactLinkID.
            var model = cbContactList.Model as Gtk.ListStore;
            model?.Clear();

            foreach (var contact in EngineCurrencyManager.CurrentUIEngine.Contacts)
            {
                var iter = model?.AppendValues(contact.NameFull, contact) ?? Gtk.TreeIter.Zero;
                if (connection.MetaInformation.ContactLinkID == contact.ID.ToString())
                {
                    cbContactList.SetActiveIter(iter);
                }
            }
        }

        private ContactMode GetContactMode()
        {
            // With no active row the mode falls back to ContactMode.Default.
            if (!cbContactMode.GetActiveIter(out var iter))
            {
                return ContactMode.Default;
            }

            return (ContactMode) cbContactMode.Model.GetValue(iter, 1);
        }

        private Connection GetContactList()
        {
            // Returns null when no contact row is active.
            if (!cbContactList.GetActiveIter(out var iter))
            {
                return null;
            }

            return (Connection) cbContactList.Model.GetValue(iter, 1);
        }

        private void OnContactModeChanged(object sender, EventArgs args)
        {
            // The flag is updated first because SetControlStates reads it to decide which widgets
            // to show.
            isViewMode = GetContactMode() == ContactMode.View;
            SetControlStates();
        }

        private void OnContactListChanged(object sender, EventArgs args)
        {
            // Outside View mode a list change does not reload the reference view.
            if (!isViewMode)
            {
                return;
            }

            // The selected contact is looked up again in the engine by its ID string, and the
            // result is loaded into the reference view.
            referenceInfoContact.LoadSettings(EngineCurrencyManager.CurrentUIEngine.FindConnection(GetContactList().ID.ToString()));
        }

        private void SelectContact(Connection contactToSelect)
        {
            var model = cbContactList.Model as Gtk.ListStore;
            if (model == null || contactToSelect == null)
            {
                return;
            }

            // Walks the rows in order and activates the first one whose stored contact has the
            // same ID; if none matches, the current selection stays.
            if (model.GetIterFirst(out var iter))
            {
                do
                {
                    if (((Connection) model.GetValue(iter, 1)).ID == contactToSelect.ID)
                    {
                        cbContactList.SetActiveIter(iter);
                        return;
                    }
                } while (model.IterNext(ref iter));
            }
        }

        private void OnBrowseContact(object sender, EventArgs args)
        {
            // Browsing is ignored unless View mode is active.
            if (!isViewMode)
            {
                return;
            }

            // The dialog lists the engine's contact connections, and its result is matched back to
            // a combo row by ID.
            var contacts = EngineCurrencyManager.CurrentUIEngine.FindConnections(ConnectionContent.Contact);
            SelectContact(UIManager.ShowSelectEntry(contacts, UIResources.gbContactList, ImageResources.RibbonContactLarge));
        }

        private void SetControlStates()
        {
            // The chained assignment gives all three link widgets the flag's value, and the own
            // info view gets the opposite, so only one of the two info views is visible.
            referenceInfoContact.Visible = cbContactList.Visible = butBrowseContactList.Visible = isViewMode;
            defaultInfoContact.Visible = !isViewMode;
        }
    }
}
