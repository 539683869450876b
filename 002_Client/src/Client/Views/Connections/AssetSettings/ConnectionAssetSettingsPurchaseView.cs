using Client.Helpers;
using Client.Interfaces;
using Client.ViewModels.Connections.AssetSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;

namespace Client.Views.Connections.AssetSettings
{
    /// <inheritdoc cref="Gtk.Grid" />
    /// <summary>
    /// Represents the ConnectionAssetSettingsPurchaseView.
    /// </summary>
    public class ConnectionAssetSettingsPurchaseView : Gtk.Grid, ISettingPage
    {
        /// <summary>
        /// Popover used to display the calendar date selection
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.Popover popOverDateSelection;

        /// <summary>
        /// Calendar allowing to select the date of purchase
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.Calendar calDateSelection;

        /// <summary>
        /// Label containing the hardware age - Calculated value
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.Label lblHardwareAge;

        /// <summary>
        /// Caption label of the hardware age
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.Label lblAge;

        /// <summary>
        /// Text label containing the purchase vendor value when the mode is not linked
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.Entry txtVendor;

        /// <summary>
        /// Text label allowing to enter the serial number text value
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.Entry txtSerialNumber;

        /// <summary>
        /// Combobox containing te present mode of the vendor
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbVendorMode;

        /// <summary>
        /// Combobox containing the list of available vendor contact that user can link
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbVendorList;

        /// <summary>
        /// Checkbox allowing the user to enable / disable the hardware purchase date
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkPurchaseDate;

        /// <summary>
        /// Button allowing the user to browse over the available contacts that ca be link
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.Button butBrowseVendorList;

        /// <summary>
        /// Button allowing the user to update the hardware purchase date
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.Button butPurchaseDate;

        /// <summary>
        /// Label containing the remaining hardware warranty - calculated value
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.Label lblRemainingWarranty;

        /// <summary>
        /// Caption label of the remaining warranty period
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.Label lblRemaining;

        /// <summary>
        /// Text entry allowing the user to enter the hardware Service tag
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.Entry txtServiceTag;

        /// <summary>
        /// Text entry allowing the user to enter the hardware support service level
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.Entry txtSupportServiceLevel;

        /// <summary>
        /// Texte checkbox allowing the user to enable / disable it's warranty date
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkWarrantyDate;

        /// <summary>
        /// Button allowing the user to update it's warranty date
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.Button butWarranty;
        
        private readonly Connection connection;

        private DateTime purchaseDateTime;

        private DateTime warrantyDateTime;

        private bool isVendorLinked;

        /// <inheritdoc />
        public ConnectionAssetSettingsPurchaseView(Connection connection)
            : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionAssetSettingsPurchaseView(Connection connection, Gtk.Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;

            LoadSettings();
            SetControlStates();
        }

        /// <inheritdoc />
        public bool Save()
        {
            if (connection == null || !SecurityManager.CanViewInformations)
            {
                return false;
            }

            connection.MetaInformation.PurchaseDate = chkPurchaseDate.Active ? (DateTime?) purchaseDateTime : null;
            connection.MetaInformation.Warranty = chkWarrantyDate.Active ? (DateTime?) warrantyDateTime : null;

            connection.MetaInformation.Vendor = txtVendor.Text;
            connection.MetaInformation.SerialNumber = txtSerialNumber.Text;
            connection.MetaInformation.ServiceTag = txtServiceTag.Text;
            connection.MetaInformation.SupportServiceLevel = txtSupportServiceLevel.Text;
            connection.MetaInformation.VendorMode = GetVendorMode();
            connection.MetaInformation.VendorLinkID = isVendorLinked ? GetVendorList()?.ID.ToString() : string.Empty;

            return true;
        }

        private void LoadSettings()
        {
            if (connection == null || !SecurityManager.CanViewInformations)
            {
                return;
            }

            if (connection.MetaInformation.PurchaseDate.HasValue)
            {
                purchaseDateTime = connection.MetaInformation.PurchaseDate.GetValueOrDefault();
                chkPurchaseDate.Active = true;
            }
            else
            {
                purchaseDateTime = DateTime.Now;
                chkPurchaseDate.Active = false;
            }

            if (connection.MetaInformation.Warranty.HasValue)
            {
                warrantyDateTime = connection.MetaInformation.Warranty.GetValueOrDefault();
                chkWarrantyDate.Active = true;
            }
            else
            {
                warrantyDateTime = DateTime.Now;
                chkWarrantyDate.Active = false;
            }

            txtVendor.Text = connection.MetaInformation.Vendor;
            txtSerialNumber.Text = connection.MetaInformation.SerialNumber;
            butPurchaseDate.Label = purchaseDateTime.ToShortDateString();
            txtServiceTag.Text = connection.MetaInformation.ServiceTag;
            txtSupportServiceLevel.Text = connection.MetaInformation.SupportServiceLevel;
            butWarranty.Label = warrantyDateTime.ToShortDateString();

            FillVendorMode();
            FillVendorList();
        }

        private void FillVendorMode()
        {
            EnumHelper.PopulateLocalized(cbVendorMode, value => value == connection.MetaInformation.VendorMode);
        }

        private void FillVendorList()
        {
            var model = cbVendorList.Model as Gtk.ListStore;
            model?.Clear();

            foreach (var contact in EngineCurrencyManager.CurrentUIEngine.Contacts)
            {
                var iter = model?.AppendValues(contact.NameFull, contact) ?? Gtk.TreeIter.Zero;
                if (connection.MetaInformation.VendorLinkID == contact.ID.ToString())
                {
                    cbVendorList.SetActiveIter(iter);
                }
            }
        }

        private VendorMode GetVendorMode()
        {
            if (!cbVendorMode.GetActiveIter(out var iter))
            {
                return VendorMode.Default;
            }

            return (VendorMode) cbVendorMode.Model.GetValue(iter, 1);
        }

        private Connection GetVendorList()
        {
            if (!cbVendorList.GetActiveIter(out var iter))
            {
                return null;
            }

            return (Connection) cbVendorList.Model.GetValue(iter, 1);
        }

        private void OnContactModeChanged(object sender, EventArgs args)
        {
            isVendorLinked = GetVendorMode() == VendorMode.Linked;
            SetControlStates();
        }

        private void SelectVendor(Connection vendorToSelect)
        {
            var model = cbVendorList.Model as Gtk.ListStore;
            if (model == null || vendorToSelect == null)
            {
                return;
            }

            if (model.GetIterFirst(out var iter))
            {
                do
                {
                    if (((Connection) model.GetValue(iter, 1)).ID == vendorToSelect.ID)
                    {
                        cbVendorList.SetActiveIter(iter);
                        return;
                    }
                } while (model.IterNext(ref iter));
            }
        }

        private void OnBrowseVendor(object sender, EventArgs args)
        {
            if (!isVendorLinked)
            {
                return;
            }

            var vendors = EngineCurrencyManager.CurrentUIEngine.FindConnections(ConnectionContent.Contact);
            SelectVendor(UIManager.ShowSelectEntry(vendors, UIResources.gbContactList, ImageResources.RibbonContactLarge));
        }

        private void OnDateChecked(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnPurchaseDate(object sender, EventArgs args)
        {
            calDateSelection.Date = purchaseDateTime;
            popOverDateSelection.RelativeTo = butPurchaseDate;
            popOverDateSelection.Show();
        }

        private void OnWarranty(object sender, EventArgs args)
        {
            calDateSelection.Date = warrantyDateTime;
            popOverDateSelection.RelativeTo = butWarranty;
            popOverDateSelection.Show();
        }

        private void OnDaySelected(object sender, EventArgs args)
        {
            if (popOverDateSelection.RelativeTo == butPurchaseDate)
            {
                purchaseDateTime = calDateSelection.Date;
                butPurchaseDate.Label = purchaseDateTime.ToShortDateString();
            }
            else
            {
                warrantyDateTime = calDateSelection.Date;
                butWarranty.Label = warrantyDateTime.ToShortDateString();
            }

            popOverDateSelection.Hide();
            SetControlStates();
        }

        private void SetControlStates()
        {
            cbVendorList.Visible = butBrowseVendorList.Visible = isVendorLinked;
            txtVendor.Visible = !isVendorLinked;

            butPurchaseDate.Sensitive = lblAge.Sensitive = lblHardwareAge.Visible = chkPurchaseDate.Active;
            butWarranty.Sensitive = lblRemaining.Sensitive = lblRemainingWarranty.Visible = chkWarrantyDate.Active;

            lblHardwareAge.Text = FormatManager.GetAge(purchaseDateTime, false);
            lblRemainingWarranty.Text = FormatManager.GetRemaining(warrantyDateTime, false);
        }
    }
}
