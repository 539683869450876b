using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Helpers
{
    /// <summary>
    /// Fills the settings views' lists of entries: the credential entries a setting can point to.
    /// </summary>
    public static class UIHelper
    {
        #region Constants
        private const int COLUMN_TEXT = 0;
        #endregion

        #region Methods
        /// <summary>
        /// The credential entries of the engine that hold a one-time password (sorted by name).
        /// </summary>
        public static List<Connection> GetAvailableOTPEntries(ConnectionEngine engine)
        {
            if (engine == null)
            {
                return new List<Connection>();
            }

            return engine.OTPCredentials.OrderBy(connection => connection.NameFull).ToList();
        }

        /// <summary>
        /// The credential entries of the current data source (sorted by name).
        /// </summary>
        public static List<Connection> GetAvailableCredentials()
        {
            return (EngineCurrencyManager.CurrentUIEngine?.Credentials ?? new Connection[0])
                .Where(c => c.ConnectionType == ConnectionType.Credential)
                .OrderBy(c => c.NameFull)
                .ToList();
        }

        /// <summary>
        /// The credential entries of the user's private vault (sorted by name).
        /// </summary>
        public static List<Connection> GetAvailablePersonalCredentials()
        {
            return (EngineCurrencyManager.PrivateVaultEngine?.Credentials ?? new Connection[0])
                .Where(c => c.ConnectionType == ConnectionType.Credential)
                .OrderBy(c => c.NameFull)
                .ToList();
        }

        /// <summary>
        /// Fills the combo box with the credential entries (those given, else those of the current data source), each shown by its full name,
        /// after a first choice that asks for the credentials when the session opens.
        /// </summary>
        public static void LoadCredentialSessions(Gtk.ComboBox comboBox, Connection[] connections, bool addPromptOnConnection)
        {
            var store = new Gtk.ListStore(typeof(string), typeof(object));

            if (addPromptOnConnection)
            {
                store.AppendValues(UIResources.lblPromptOnConnection, null);
            }

            IEnumerable<Connection> credentials = connections ?? EngineCurrencyManager.CurrentUIEngine?.Credentials ?? new Connection[0];

            foreach (Connection connection in credentials.Where(c => c.ConnectionType == ConnectionType.Credential).OrderBy(c => c.NameFull))
            {
                store.AppendValues(connection.NameFull, connection);
            }

            comboBox.Clear();
            var renderer = new Gtk.CellRendererText();
            comboBox.PackStart(renderer, true);
            comboBox.AddAttribute(renderer, "text", COLUMN_TEXT);
            comboBox.Model = store;
        }
        #endregion
    }
}
