using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings
{
    public partial class ARDConnectionSettingsView
    {
        #region Constructor

        private ARDConnectionSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;

            this.txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), this.butRevealPassword)
            {
                TouchConnection = this.connection
            };

            this.availableVNCKeys = new[]
            {
                VNCKeySymbol.NONE,
                VNCKeySymbol.ALT,
                VNCKeySymbol.SHIFT,
                VNCKeySymbol.CTRL,
                VNCKeySymbol.START,
                VNCKeySymbol.BACKSPACE,
                VNCKeySymbol.CONTENTMENU,
                VNCKeySymbol.CTRL_ALT_DEL,
                VNCKeySymbol.DEL,
                VNCKeySymbol.DOWN,
                VNCKeySymbol.END,
                VNCKeySymbol.ENTER,
                VNCKeySymbol.ESC,
                VNCKeySymbol.F1,
                VNCKeySymbol.F2,
                VNCKeySymbol.F3,
                VNCKeySymbol.F4,
                VNCKeySymbol.F5,
                VNCKeySymbol.F6,
                VNCKeySymbol.F7,
                VNCKeySymbol.F8,
                VNCKeySymbol.F9,
                VNCKeySymbol.F10,
                VNCKeySymbol.F11,
                VNCKeySymbol.F12,
                VNCKeySymbol.HOME,
                VNCKeySymbol.INSERT,
                VNCKeySymbol.LEFT,
                VNCKeySymbol.PRINT,
                VNCKeySymbol.RIGHT,
                VNCKeySymbol.SCROLLLOCK,
                VNCKeySymbol.TAB,
                VNCKeySymbol.UP,
            };

            this.rejectListAuthTypes = new VNCAuthentificationType[0];

            this.LoadSettings(connection);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The host typed in the view, signalled to the other pages under this property's name when it changes.
        /// </summary>
        private string Host => this.txtHost.Text;

        #endregion
    }
}
