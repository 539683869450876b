/*
 * Shows the before-connect and after-disconnect port-knock pages as two notebook tabs over the
 * same connection, and saves them in tab order.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.EventsSettings
{
    public class ConnectionEventsSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly Notebook notebook;
        private readonly Connection connection;

        public ConnectionEventsSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder(nameof(ConnectionEventsSettingsView)))
        {
        }

        private ConnectionEventsSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;

            // Both pages get the same connection object. Each writes its own BeforeConnection or
            // AfterDisconnection fields into it.
            notebook.AppendPage(new ConnectionEventsSettingsBeforeOpenView(this.connection), new Label(UIResources.gbBeforeConnect));
            notebook.AppendPage(new ConnectionEventsSettingsAfterCloseView(this.connection), new Label(UIResources.gbAfterDisconnect));
        }
        
        public override bool Save()
        {
            // Only children that implement ISettingPage are saved. The first page that fails stops
            // the loop, so later pages are not written.
            foreach (var widget in notebook)
            {
                if (widget is ISettingPage settingPage && !settingPage.Save())
                {
                    return false;
                }
            }

            return true;
        }
    }
}
