using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    /// <summary>
    /// The settings page of an SSH shell entry: its general, private key, gateway, after login commands and advanced pages, each saved in turn.
    /// </summary>
    [EditorForTypeDescriptor(typeof(NativeSshShellConnectionTypeDescriptor))]
    public class SshShellConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        #region Fields
#pragma warning disable CS0649
        [Builder.Object] private readonly Notebook nbSettings;
#pragma warning restore CS0649
        private readonly Connection connection;
        private readonly BaseSshShellConnectionSettingsView[] pages;
        #endregion

        #region Constructors
        public SshShellConnectionSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private SshShellConnectionSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;
            this.pages = new BaseSshShellConnectionSettingsView[]
            {
                new SshShellConnectionSettingsGeneralView(connection),
                new SshShellConnectionSettingsPrivateKeyView(connection),
                new SshShellConnectionSettingsGatewayView(connection),
                new SshShellConnectionSettingsAfterLoginCommandsView(connection),
                new SshShellConnectionSettingsAdvancedView(connection),
            };

            string[] titles = { UIResources.gbGeneral, UIResources.gbPrivateKey, UIResources.gbSSHGateway, UIResources.gbAfterLoginCommands, UIResources.gbAdvanced };

            for (int i = 0; i < this.pages.Length; i++)
            {
                this.nbSettings.AppendPage(this.pages[i], new Label(titles[i]));
            }
        }
        #endregion

        #region Methods
        public void OptionChanged(string optionName, object option)
        {
            foreach (IOptionChangeAware page in this.pages.OfType<IOptionChangeAware>())
            {
                page.OptionChanged(optionName, option);
            }
        }

        public override bool Save()
        {
            return this.pages.All(page => page.Save(this.connection));
        }
        #endregion
    }
}
