/*
 * Edits the bank fields of a data-entry connection. The constructor copies each stored value into
 * its widget, and Save copies the same set back. The PIN is held in a PasswordEntry whose
 * visibility can be toggled. Fields map one to one, so a value added on one side needs the
 * matching line on the other.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Helpers;
using Client.Views.Controls;
using Console = Daldevel.Log.Log;

namespace Client.Views.Connections.DataEntrySettings
{
    [Daldevel.RemoteDesktopManager.Business.EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.DataEntryBankConnectionTypeDescriptor))]
    public class BankDataEntrySettingsView : BaseConnectionSettingsView
    {
        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtBankName = null;

        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtBankBranch = null;

        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtAccountType = null;

        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtAccountOwner = null;

        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtAccountNumber = null;

        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtRoutingNumber = null;

        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtSWIFT = null;

        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtPhone = null;

        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtContact = null;

        [Gtk.Builder.Object]
        private readonly Gtk.TextView txtAddress = null;

        /// <summary>
        /// Built in the constructor rather than by Autoconnect, because it wraps the raw txtPIN
        /// widget from the builder.
        /// </summary>
        private readonly PasswordEntry txtPIN = null;
        private readonly Daldevel.RemoteDesktopManager.Business.Connection dataEntryConnection = null;

        public BankDataEntrySettingsView(Daldevel.RemoteDesktopManager.Business.Connection dataEntryConnection) : this(dataEntryConnection, BuilderHelper.CreateBuilder()) { }

        private BankDataEntrySettingsView(Daldevel.RemoteDesktopManager.Business.Connection dataEntryConnection, Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Autoconnect fills the builder-bound entries before they are written below.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.dataEntryConnection = dataEntryConnection;

            // Sets up the visibility button. The instance is not kept, and the same builder button
            // is passed to the PIN entry below as its toggle.
            new PasswordVisibilityButton(builder.GetRawOwnedObject("butVisibility"));

            txtPIN = new PasswordEntry(builder.GetRawOwnedObject("txtPIN"), builder.GetObject("butVisibility") as Gtk.Button) { TouchConnection = this.dataEntryConnection };

            // Loads each stored bank value into its widget, with the address going into a
            // multi-line text buffer.
            txtBankName.Text = dataEntryConnection.DataEntry.BankName;
            txtBankBranch.Text = dataEntryConnection.DataEntry.BankBranch;
            txtAccountType.Text = dataEntryConnection.DataEntry.BankAccountType;
            txtAccountOwner.Text = dataEntryConnection.DataEntry.BankAccountOwner;
            txtAccountNumber.Text = dataEntryConnection.DataEntry.BankAccountNumber;
            txtRoutingNumber.Text = dataEntryConnection.DataEntry.BankRoutingNumber;
            txtPIN.Password = dataEntryConnection.DataEntry.BankPin;
            txtSWIFT.Text = dataEntryConnection.DataEntry.BankSWIFT;
            txtPhone.Text = dataEntryConnection.DataEntry.BankPhone;
            txtContact.Text = dataEntryConnection.DataEntry.BankContact;
            txtAddress.Buffer.Text = dataEntryConnection.DataEntry.BankAccountAddress;
        }

        /// <summary>
        /// Writes every widget back to the connection's DataEntry with no validation, overwriting
        /// all eleven bank fields, and always reports success.
        /// </summary>
        public override bool Save()
        {
            dataEntryConnection.DataEntry.BankName = txtBankName.Text;
            dataEntryConnection.DataEntry.BankBranch = txtBankBranch.Text;
            dataEntryConnection.DataEntry.BankAccountType = txtAccountType.Text;
            dataEntryConnection.DataEntry.BankAccountOwner = txtAccountOwner.Text;
            dataEntryConnection.DataEntry.BankAccountNumber = txtAccountNumber.Text;
            dataEntryConnection.DataEntry.BankRoutingNumber = txtRoutingNumber.Text;
            // The PIN is read from the PasswordEntry's Password property, not from a plain Text
            // property like the other fields.
            dataEntryConnection.DataEntry.BankPin = txtPIN.Password;
            dataEntryConnection.DataEntry.BankSWIFT = txtSWIFT.Text;
            dataEntryConnection.DataEntry.BankPhone = txtPhone.Text;
            dataEntryConnection.DataEntry.BankContact = txtContact.Text;
            dataEntryConnection.DataEntry.BankAccountAddress = txtAddress.Buffer.Text;

            return true;
        }
    }
}
