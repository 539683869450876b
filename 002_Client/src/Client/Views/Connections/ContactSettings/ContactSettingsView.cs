/*
 * Edits the personal, address and contact details of contact-type entries, which are stored in the
 * connection's MetaInformation. LoadSettings copies those values into the widgets once, at
 * construction, and Save copies them back. Credentials are kept in a separate CredentialInfo
 * working copy that is loaded from the metadata, edited through a dialog and written back on Save.
 * The birthday is chosen in a calendar popover and is kept as the button's label text. Signal
 * handlers enable the email, map, Skype and website buttons based on their fields, and then launch
 * those actions with the current text.
 */
using Client.Helpers;
using Client.Windows;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using Gtk;
using Daldevel.Utils;

namespace Client.Views.Connections.ContactSettings
{
    /// <summary>
    /// Registers this view as the editor for each contact descriptor listed.
    /// </summary>
    [EditorForTypeDescriptor(typeof(ContactTypeCompanyDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeCustomerDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeDefaultDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeEmployeeDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeFamillyDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeSupplierDescriptor))]
    [EditorForTypeDescriptor(typeof(ContactTypeSupportDescriptor))]
    public class ContactSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object]
        private readonly Entry txtFirstName;
        [Builder.Object]
        private readonly Entry txtMiddleName;
        [Builder.Object]
        private readonly Entry txtLastName;
        [Builder.Object]
        private readonly Entry txtTitle;
        [Builder.Object]
        private readonly Entry txtCustomerNumberTitle;
        [Builder.Object]
        private readonly Entry txtCustomerNumber;
        [Builder.Object]
        private readonly ComboBox cbGender;
        [Builder.Object]
        private readonly ListStore storeGender;
        [Builder.Object]
        private readonly ComboBox cbPrefix;
        [Builder.Object]
        private readonly ListStore storePrefix;
        [Builder.Object]
        private readonly CheckButton chkBirthday;
        [Builder.Object]
        private readonly Button butBirthday;
        [Builder.Object]
        private readonly Button butCredentials;
        [Builder.Object]
        private readonly Popover popOverDateSelection;
        [Builder.Object]
        private readonly Calendar calDateSelection;

        [Builder.Object]
        private readonly Entry txtCompany;
        [Builder.Object]
        private readonly Entry txtCity;
        [Builder.Object]
        private readonly Entry txtState;
        [Builder.Object]
        private readonly Entry txtZipCode;
        [Builder.Object]
        private readonly ComboBox cbCountry;
        [Builder.Object]
        private readonly ListStore storeCountry;
        [Builder.Object]
        private readonly TextView txtAddress;
        [Builder.Object]
        private readonly Button butViewMap;

        [Builder.Object]
        private readonly Entry txtEmail;
        [Builder.Object]
        private readonly Entry txtPhone;
        [Builder.Object]
        private readonly Entry txtWorkPhone;
        [Builder.Object]
        private readonly Entry txtCell;
        [Builder.Object]
        private readonly Entry txtFax;
        [Builder.Object]
        private readonly Entry txtSkype;
        [Builder.Object]
        private readonly Entry txtWebsite;
        [Builder.Object]
        private readonly Button butEmailContact;
        [Builder.Object]
        private readonly Button butCallSkype;
        [Builder.Object]
        private readonly Button butOpenWebsite;

        /// <summary>
        /// May be null. Loading is then skipped, Save reports success without writing anything, and
        /// the credentials button is disabled.
        /// </summary>
        private Connection connection;
        /// <summary>
        /// The working birthday date. It is shown in the calendar and on the button, but only the
        /// button label reaches Save.
        /// </summary>
        private DateTime birthdayDateTime;

        public ContactSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Defaults to an empty instance so OnCredentials and Save have an object even without a
        /// connection; LoadSettings replaces it.
        /// </summary>
        private CredentialInfo credentialInfo = new CredentialInfo();

        private ContactSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Autoconnect must precede LoadSettings, which writes into the bound widgets.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;
            LoadSettings();

            butCredentials.Sensitive = this.connection != null;
        }

        public override bool Save()
        {
            if (connection == null)
            {
                return true;
            }

            // Gender is updated only when a row is active, and it is read from column 1, which
            // holds the enum value.
            if (cbGender.GetActiveIter(out var iter))
            {
                connection.MetaInformation.Gender = (Gender)cbGender.Model.GetValue(iter, 1);
            }
            connection.MetaInformation.FirstName = txtFirstName.Text;
            connection.MetaInformation.MiddleName = txtMiddleName.Text;
            connection.MetaInformation.LastName = txtLastName.Text;
            // Prefix and country come from the combo entry text, so free text typed by the user is
            // kept, not only list values.
            connection.MetaInformation.Prefix = cbPrefix.Entry.Text;
            connection.MetaInformation.Title = txtTitle.Text;
            connection.MetaInformation.CustomerNumber = txtCustomerNumber.Text;
            // When the box is checked, the stored birthday is the short-date label text in the
            // current culture; otherwise it is an empty string.
            connection.MetaInformation.BirthdayDateTimeString = chkBirthday.Active ? butBirthday.Label : string.Empty;
            connection.MetaInformation.FromContactCredentialInfo(credentialInfo);
            // Storing the default localized label as empty lets LoadSettings show the default
            // again, in whatever language is active then.
            connection.MetaInformation.CustomerNumberLabel = txtCustomerNumberTitle.Text == UIResources.lblCustomerNumber
                ? string.Empty 
                : txtCustomerNumberTitle.Text;
            connection.MetaInformation.Company = txtCompany.Text;
            connection.MetaInformation.Address = txtAddress.Buffer.Text;
            connection.MetaInformation.ZipCode = txtZipCode.Text;
            connection.MetaInformation.City = txtCity.Text;
            connection.MetaInformation.State = txtState.Text;
            connection.MetaInformation.Country = cbCountry.Entry.Text;
            connection.MetaInformation.Phone = txtPhone.Text;
            connection.MetaInformation.WorkPhone = txtWorkPhone.Text;
            connection.MetaInformation.Fax = txtFax.Text;
            connection.MetaInformation.Email = txtEmail.Text;
            connection.MetaInformation.Cell = txtCell.Text;
            connection.MetaInformation.Skype = txtSkype.Text;
            connection.MetaInformation.Website = txtWebsite.Text;
            connection.MetaInformation.FromContactCredentialInfo(credentialInfo);

            return true;
        }

        private void LoadSettings()
        {
            if (connection == null)
            {
                return;
            }

            // Credentials are copied out first, so dialog edits act on this copy until Save.
            credentialInfo = connection.MetaInformation.ToContactCredentialInfo();

            // A stored string is parsed with Convert.ToDateTime in the current culture. An empty
            // string starts the calendar at today, with the checkbox off.
            if (!string.IsNullOrEmpty(connection.MetaInformation.BirthdayDateTimeString))
            {
                birthdayDateTime = Convert.ToDateTime(connection.MetaInformation.BirthdayDateTimeString);
                chkBirthday.Active = true;
            }
            else
            {
                birthdayDateTime = DateTime.Now;
                chkBirthday.Active = false;
            }

            txtFirstName.Text = connection.MetaInformation.FirstName ?? string.Empty;
            txtMiddleName.Text = connection.MetaInformation.MiddleName ?? string.Empty;
            txtLastName.Text = connection.MetaInformation.LastName ?? string.Empty;
            txtTitle.Text = connection.MetaInformation.Title ?? string.Empty;
            txtCustomerNumberTitle.Text = string.IsNullOrEmpty(connection.MetaInformation.CustomerNumberLabel) ? UIResources.lblCustomerNumber : connection.MetaInformation.CustomerNumberLabel;
            txtCustomerNumber.Text = connection.MetaInformation.CustomerNumber ?? string.Empty;
            // The label shows a date even when the checkbox is off, so turning the checkbox on
            // later still has a value to save.
            butBirthday.Label = this.birthdayDateTime.ToShortDateString();
            txtCompany.Text = connection.MetaInformation.Company ?? string.Empty;
            txtCity.Text = connection.MetaInformation.City ?? string.Empty;
            txtState.Text = connection.MetaInformation.State ?? string.Empty;
            txtZipCode.Text = connection.MetaInformation.ZipCode ?? string.Empty;
            txtAddress.Buffer.Text = connection.MetaInformation.Address ?? string.Empty;
            txtEmail.Text = connection.MetaInformation.Email ?? string.Empty;
            txtPhone.Text = connection.MetaInformation.Phone ?? string.Empty;
            txtWorkPhone.Text = connection.MetaInformation.WorkPhone ?? string.Empty;
            txtCell.Text = connection.MetaInformation.Cell ?? string.Empty;
            txtFax.Text = connection.MetaInformation.Fax ?? string.Empty;
            txtSkype.Text = connection.MetaInformation.Skype ?? string.Empty;
            txtWebsite.Text = connection.MetaInformation.Website ?? string.Empty;

            Helpers.EnumHelper.PopulateLocalized(cbGender, value => value == connection.MetaInformation.Gender);
            FillPrefix();
            FillCountry();
        }

        /// <summary>
        /// Each action button is enabled only while its source field is non-empty; it runs on every
        /// text change.
        /// </summary>
        private void SetControlStates()
        {
            butViewMap.Sensitive = !string.IsNullOrEmpty(txtAddress.Buffer.Text);
            butEmailContact.Sensitive = !string.IsNullOrEmpty(txtEmail.Text);
            butCallSkype.Sensitive = !string.IsNullOrEmpty(txtSkype.Text);
            butOpenWebsite.Sensitive = !string.IsNullOrEmpty(txtWebsite.Text);
        }

        /// <summary>
        /// Offers five localized titles. A stored prefix outside the list, such as "Prof.", is
        /// placed into the entry text so it survives the next Save.
        /// </summary>
        private void FillPrefix()
        {
            string[] list = {
                BusinessResources.Title_Mr,
                BusinessResources.Title_Ms,
                BusinessResources.Title_Mrs,
                BusinessResources.Title_Miss,
                BusinessResources.Title_Dr};

            EnumHelper.PopulateFromList(cbPrefix, list, value => value == connection.MetaInformation.Prefix);

            if (string.IsNullOrEmpty(cbPrefix.Entry.Text) && !string.IsNullOrEmpty(connection.MetaInformation.Prefix))
            {
                cbPrefix.Entry.Text = connection.MetaInformation.Prefix;
            }
        }

        /// <summary>
        /// Each row stores the country name and its info object. A stored name that matches no row
        /// is placed into the entry text instead.
        /// </summary>
        private void FillCountry()
        {
            foreach (var countryInfo in CountryManager.Countries)
            {
                var iter = storeCountry.AppendValues(countryInfo.CountryName, countryInfo);
                if (connection.MetaInformation.Country == countryInfo.CountryName)
                {
                    cbCountry.SetActiveIter(iter);
                }
            }

            if (string.IsNullOrEmpty(cbCountry.Entry.Text) && !string.IsNullOrEmpty(connection.MetaInformation.Country))
            {
                cbCountry.Entry.Text = connection.MetaInformation.Country;
            }
        }

        private void OnCredentials(object sender, EventArgs args)
        {
            // The second argument is true only when the view's edit mode is CheckOut. Save writes
            // whatever credentialInfo holds afterwards.
            ContactTypeManager.EditContactCredentials(credentialInfo, ConnectionEditMode == ConnectionEditMode.CheckOut);
        }

        private void OnBirthday(object sender, EventArgs args)
        {
            // The calendar opens on the working date and the popover is anchored to the birthday
            // button.
            calDateSelection.Date = birthdayDateTime;
            popOverDateSelection.RelativeTo = butBirthday;
            popOverDateSelection.Show();
        }

        private void OnDaySelected(object sender, EventArgs args)
        {
            // Picking a day updates both the working date and the label that Save reads, then
            // closes the popover.
            birthdayDateTime = calDateSelection.Date;
            butBirthday.Label = birthdayDateTime.ToShortDateString();
            popOverDateSelection.Hide();
        }

        private void OnBirthdayCheck(object sender, EventArgs args)
        {
            // The date button is usable only while the checkbox is both checked and enabled.
            butBirthday.Sensitive = chkBirthday.Active && chkBirthday.Sensitive;
        }

        private void OnTextChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnVisitWebsite(object sender, EventArgs args)
        {
            WebBrowserService.OpenBrowser(txtWebsite.Text);
        }

        private void OnEmail(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(txtEmail.Text))
            {
                return;
            }

            // Subject and body come from the option templates, with variables replaced for this
            // connection, hidden values included.
            var subject = VariableManager.ReplaceVariables(OptionManager.Options.DefaultMailToSubject, connection: connection, replaceHiddenValues: true);

            var content = VariableManager.ReplaceVariables(OptionManager.Options.DefaultMailToBody, connection: connection, replaceHiddenValues: true);

            ProtocolHandlerHelper.MailTo(txtEmail.Text, subject, content);

            // Once the mail handler is launched, the creation of the email is logged against this
            // entry and the current data source.
            LogManager.LogConnectionInformation(new LogConnectionInformationInfo(
                connection, ConnectionManager.DataSourceID, connection.RepositoryID,
                string.Format(BusinessResources.LogMessage_EmailCreatedForX, txtEmail.Text)), true);
        }

        private void OnMap(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(txtAddress.Buffer.Text))
            {
                return;
            }

            // Only the address, zip code and city are passed; state and country are not used for
            // the map.
            BusinessHelper.OpenMap(txtAddress.Buffer.Text, txtZipCode.Text, txtCity.Text);
        }

        private void OnSkype(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(txtSkype.Text))
            {
                return;
            }

            ProtocolHandlerHelper.Skype(txtSkype.Text);
        }
    }
}
