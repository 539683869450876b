using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections.ContactSettings
{
    /// <summary>
    /// The contact information of an entry (name, company, email), edited, or only shown in view mode.
    /// </summary>
    public class InformationContactView : Grid
    {
        #region Variables
        private readonly Entry txtFirstName = new Entry { Hexpand = true };
        private readonly Entry txtLastName = new Entry { Hexpand = true };
        private readonly Entry txtCompany = new Entry { Hexpand = true };
        private readonly Entry txtEmail = new Entry { Hexpand = true };
        private Connection connection;
        #endregion

        #region Constructors
        public InformationContactView(Connection connection, bool isViewMode)
        {
            this.RowSpacing = 6;
            this.ColumnSpacing = 12;
            this.BorderWidth = 6;

            this.AddRow(0, "First name", this.txtFirstName);
            this.AddRow(1, "Last name", this.txtLastName);
            this.AddRow(2, "Company", this.txtCompany);
            this.AddRow(3, "Email", this.txtEmail);
            this.ShowAll();

            this.LoadSettings(connection);

            if (isViewMode)
            {
                this.SetViewMode();
            }
        }
        #endregion

        #region Methods
        public void LoadSettings(Connection connection)
        {
            this.connection = connection;
            ConnectionMetaInformation information = connection?.MetaInformation;

            this.txtFirstName.Text = information?.FirstName ?? string.Empty;
            this.txtLastName.Text = information?.LastName ?? string.Empty;
            this.txtCompany.Text = information?.Company ?? string.Empty;
            this.txtEmail.Text = information?.Email ?? string.Empty;
        }

        public bool Save()
        {
            if (this.connection?.MetaInformation == null || !this.txtFirstName.IsEditable)
            {
                return true;
            }

            this.connection.MetaInformation.FirstName = this.txtFirstName.Text;
            this.connection.MetaInformation.LastName = this.txtLastName.Text;
            this.connection.MetaInformation.Company = this.txtCompany.Text;
            this.connection.MetaInformation.Email = this.txtEmail.Text;
            return true;
        }

        public void SetViewMode()
        {
            foreach (Entry entry in new[] { this.txtFirstName, this.txtLastName, this.txtCompany, this.txtEmail })
            {
                entry.IsEditable = false;
            }
        }

        private void AddRow(int row, string caption, Entry entry)
        {
            this.Attach(new Label(caption) { Xalign = 0 }, 0, row, 1, 1);
            this.Attach(entry, 1, row, 1, 1);
        }
        #endregion
    }
}
