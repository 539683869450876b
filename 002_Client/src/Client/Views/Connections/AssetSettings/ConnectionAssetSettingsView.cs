/*
 * Builds a notebook of asset setting pages for one connection, and every page receives the same
 * Connection instance. The pages go in the order General, Software, Hardware, Contact, Purchase,
 * Notes, except that the Contact page is left out for contact-type connections. Save asks each
 * page that implements ISettingPage to save, in tab order. SetViewOnly passes view mode on to the
 * contact page. OptionChanged passes a changed "Host" value on to the General page.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.ViewModels.Connections.AssetSettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.AssetSettings
{
    /// <summary>
    /// Represents the ConnectionAssetSettingsView.
    /// </summary>
    public class ConnectionAssetSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        /// <summary>
        /// Container housing the pages of the asset settings
        /// </summary>
        [Builder.Object] private readonly Notebook notebook;
        
        /// <summary>
        /// Shared with every page, so each page's Save writes into the same object.
        /// </summary>
        private readonly Connection connection;

        /// <inheritdoc />
        public ConnectionAssetSettingsView(Connection connection)
            : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionAssetSettingsView(Connection connection, Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Autoconnect must fill the notebook field before pages are appended to it.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // ReSharper disable once TooManyChainedReferences
            this.connection = connection;
            notebook.AppendPage(new ConnectionAssetSettingsGeneralView(this.connection), new Label(UIResources.gbGeneral));
            notebook.AppendPage(new ConnectionAssetSettingsSoftwareView(this.connection), new Label(UIResources.gbSoftware));
            notebook.AppendPage(new ConnectionAssetSettingsHardwareView(this.connection), new Label(UIResources.gbHardware));
            // A contact connection gets no Contact page, so it is never offered a link to another
            // contact.
            if (this.connection.ConnectionType != Daldevel.RemoteDesktopManager.ConnectionType.Contact)
            {
                notebook.AppendPage(new ConnectionAssetSettingsContactView(this.connection), new Label(UIResources.gbContact));
            }

            notebook.AppendPage(new ConnectionAssetSettingsPurchaseView(this.connection), new Label(UIResources.gbPurchase));
            notebook.AppendPage(new ConnectionAssetSettingsNotesView(this.connection), new Label(UIResources.gbNotes));
        }

        /// <inheritdoc />
        public override bool Save()
        {
            // Pages are saved in tab order, and the first false return stops the loop. For
            // example, if the Contact page fails, Purchase and Notes are not saved, but General,
            // Software and Hardware have already written into the connection; pages that are not
            // ISettingPage are skipped.
            foreach (Widget widget in notebook)
            {
                if (widget is ISettingPage settings && !settings.Save())
                {
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        public override void SetViewOnly()
        {
            // The base view is switched first, then each contact page found among the tabs gets
            // its own view mode.
            base.SetViewOnly();

            foreach (Widget widget in notebook)
            {
                if (widget is ConnectionAssetSettingsContactView contactView)
                {
                    contactView.SetViewMode();
                }
            }
        }

        /// <inheritdoc />
        public void OptionChanged(string optionName, object option)
        {
            // Only "Host" is handled; other option names, and a "Host" value that is not a string,
            // are ignored.
            switch (optionName)
            {
                case "Host":
                    if (option is string host)
                    {
                        foreach (Widget widget in notebook)
                        {
                            // Every General page in the notebook receives the new host, not just
                            // the first one.
                            if (widget is ConnectionAssetSettingsGeneralView generalView)
                            {
                                generalView.Host = host;
                            }
                        }
                    }

                    break;
            }
        }
    }
}
