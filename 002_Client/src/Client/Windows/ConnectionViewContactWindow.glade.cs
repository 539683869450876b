/*
 * Shows a connection's contact information in view mode by building an InformationContactView and
 * adding it to the dialog's box.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Windows
{
    public partial class ConnectionViewContactWindow : BaseModalDialog
    {
        [Gtk.Builder.Object] Gtk.Box box;

        readonly Client.Views.Connections.ContactSettings.InformationContactView freInformationContact;

        public Connection Connection { get; private set; }

        public ConnectionViewContactWindow(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionViewContactWindow(Connection connection, Gtk.Builder b) : base(b.GetRawOwnedObject("MainWidget"))
        {
            b.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.Connection = connection;

            freInformationContact = new Client.Views.Connections.ContactSettings.InformationContactView(connection, true);
            freInformationContact.SetViewMode();

            // With ContactMode UsePrivateEntry, the contact details come from the connection that
            // the data source engine finds by ContactLinkID. Otherwise they come from the
            // connection itself.
            if (this.Connection.MetaInformation.ContactMode == Daldevel.RemoteDesktopManager.ContactMode.UsePrivateEntry)
            {
                freInformationContact.LoadSettings(EngineCurrencyManager.DataSourceEngine.FindConnection(this.Connection.MetaInformation.ContactLinkID));
            }
            else
            {
                freInformationContact.LoadSettings(this.Connection);
            }

            // The view is added last, after LoadSettings has filled it, into the builder-bound
            // box.
            this.box.Add(freInformationContact);
        }
    }
}
