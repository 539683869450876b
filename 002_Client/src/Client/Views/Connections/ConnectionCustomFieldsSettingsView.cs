using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections
{
    /// <summary>
    /// The custom fields page of an entry's settings: the keywords and customer number kept with it.
    /// </summary>
    public class ConnectionCustomFieldsSettingsView : BaseConnectionSettingsView
    {
        #region Fields
        [Builder.Object] private readonly Entry txtKeywords;
        [Builder.Object] private readonly Entry txtCustomerNumberLabel;
        [Builder.Object] private readonly Entry txtCustomerNumber;
        private readonly Connection connection;
        #endregion

        #region Constructors
        public ConnectionCustomFieldsSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionCustomFieldsSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;
            this.LoadSettings();
        }
        #endregion

        #region Methods
        public override bool Save()
        {
            this.connection.MetaInformation.Keywords = this.txtKeywords.Text;
            this.connection.MetaInformation.CustomerNumberLabel = this.txtCustomerNumberLabel.Text;
            this.connection.MetaInformation.CustomerNumber = this.txtCustomerNumber.Text;
            return true;
        }

        private void LoadSettings()
        {
            this.txtKeywords.Text = this.connection.MetaInformation.Keywords ?? string.Empty;
            this.txtCustomerNumberLabel.Text = this.connection.MetaInformation.CustomerNumberLabel ?? string.Empty;
            this.txtCustomerNumber.Text = this.connection.MetaInformation.CustomerNumber ?? string.Empty;
        }
        #endregion
    }
}
