using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Menus
{
    /// <summary>
    /// The menu of an embedded session: its special commands, then reconnect and close.
    /// </summary>
    public class EmbeddedMenu : Menu
    {
        #region Constructors
        public EmbeddedMenu(BaseEmbeddedView view)
        {
            foreach (MenuItem command in view.GetSpecialCommands())
            {
                string name = command.Name;
                command.Activated += (sender, args) => view.ExecuteSpecialCommand(name);
                this.Append(command);
            }

            if (this.Children.Length > 0)
            {
                this.Append(new SeparatorMenuItem());
            }

            var mnuReconnect = new MenuItem(UIResources.mnuReconnect);
            mnuReconnect.Activated += (sender, args) => view.Reconnect();
            this.Append(mnuReconnect);

            var mnuClose = new MenuItem(UIResources.mnuClose);
            mnuClose.Activated += (sender, args) => EmbeddedViewManager.Close(view);
            this.Append(mnuClose);

            this.ShowAll();
        }
        #endregion
    }
}
