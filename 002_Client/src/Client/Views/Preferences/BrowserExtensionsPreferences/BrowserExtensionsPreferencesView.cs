/*
 * Runs the browser-extension preference page. It covers the listening port, whether the HTTP
 * listener and the user vault are enabled, the application key, and the list of stored
 * associations. The constructor copies options into the widgets and fills the association list
 * from the parsed DwlKeyItem entries. Removing a row only queues its item in dwlKeyToDelete, and
 * the removal reaches the options when Save runs. The Port property keeps the port button label
 * and the pending-changes label in step with each assignment. Save writes every value back and
 * persists the extension options separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Preferences.BrowserExtensionsPreferences
{
    public class BrowserExtensionsPreferencesView : BasePreferencesView, ISettingPage
    {
        /// <summary>
        /// Index of the store column that holds the DwlKeyItem itself. It is the fifth value
        /// appended in LoadDwlKeys, after four display columns.
        /// </summary>
        private const int COLUMN_VALUE = 4;
        /// <summary>
        /// The port shown with the localized default label. Save also uses it in place of any port
        /// below 1024.
        /// </summary>
        private const int DEFAULT_EXTENSION_PORT = 19443;

        [Builder.ObjectAttribute] private Button butPort;
        [Builder.ObjectAttribute] private CheckButton chkHttpListener;
        [Builder.ObjectAttribute] private CheckButton chkNativeMessaging;
        [Builder.ObjectAttribute] private CheckButton chkUserVault;
        [Builder.ObjectAttribute] private Label lblChanges;
        [Builder.ObjectAttribute] private Menu mnuAssociations;
        [Builder.ObjectAttribute] private SizeGroup sgListener;
        [Builder.ObjectAttribute] private TreeView tvDwlAssociations;
        [Builder.ObjectAttribute] private Entry txtApplicationKey;

        private int port;

        public BrowserExtensionsPreferencesView() : this(BuilderHelper.CreateBuilder(@"/opt/daldevel/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Preferences/BrowserExtensionsPreferences/BrowserExtensionsPreferencesView.cs"))
        {
        }

        /// <summary>
        /// Associations removed from the tree view but not yet removed from the options; Save
        /// applies them.
        /// </summary>
        private readonly List<DwlKeyItem> dwlKeyToDelete = new List<DwlKeyItem>();

        private BrowserExtensionsPreferencesView(Builder builder) : base(builder.GetRawOwnedObject("BrowserExtensionsPreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            BuilderHelper.Translate(this.mnuAssociations);

            this.Name = "browserExtensionsPreferences";
            Title = UIResources.butBrowserExtensions;
            // Assigning through Port rather than the field also refreshes the button label and
            // runs OnChanges.
            Port = OptionManager.Options.HttpBrowserLinkerRDMPort;
            chkHttpListener.Active = !OptionManager.Options.DisableHttpLinker;
            chkUserVault.Active = !OptionManager.Options.DisableHttpLinkerPrivateVault;
            txtApplicationKey.Text = OptionManager.OptionExtension.HttpBrowserLinkerApplicationKey;

            LoadDwlKeys();
        }

        private int Port
        {
            get => port;
            set
            {
                port = value;
                // Example: 19443 shows the localized default text, while 8080 shows "8080".
                butPort.Label = port == DEFAULT_EXTENSION_PORT ? UIResources.lblDefault : port.ToString();
                OnChanges(null, EventArgs.Empty);
            }
        }

        public bool Save()
        {
            // Ports below 1024 fall back to the default: 80 is saved as 19443, while 20000 is
            // saved unchanged.
            OptionManager.Options.HttpBrowserLinkerRDMPort = Port < 1024 ? DEFAULT_EXTENSION_PORT : Port;
            OptionManager.Options.DisableHttpLinker = !chkHttpListener.Active;
            OptionManager.Options.DisableHttpLinkerPrivateVault = !chkUserVault.Active;

            foreach (DwlKeyItem item in dwlKeyToDelete)
            {
                OptionManager.Options.RemoveDwlKey(item.Id);
            }

            OptionManager.OptionExtension.HttpBrowserLinkerApplicationKey = txtApplicationKey.Text;
            // The application key lives in the extension options, which need their own save call;
            // the other values go to the main options.
            OptionManager.SaveOptionExtension();

            return true;
        }

        private void LoadDwlKeys()
        {
            // The cast yields null if the model is not a ListStore, and the null-conditional call
            // then skips every append.
            ListStore store = tvDwlAssociations.Model as ListStore;
            // An entry without exactly five '|'-separated parts gets no Id, so this filter drops
            // it.
            OptionManager.Options.GetDwlData().Select(x => new DwlKeyItem(x)).Where(x => x.Id != null).ForEach(item =>
            {
                // Column order: friendly name, masked key, creation date, last used date, then the
                // item itself at COLUMN_VALUE.
                store?.AppendValues(item.FriendlyName, item.Key, item.CreationDate, item.LastUsedDate, item);
            });
        }

        private void OnPortGenerator(object sender, EventArgs args)
        {
            // A result of -1 keeps the current port.
            int genPort = UIManager.GeneratePort(port);
            port = genPort == -1 ? port : genPort;
            butPort.Label = port == DEFAULT_EXTENSION_PORT ? LocalizationManager.Source.GetTranslationWithNull(butPort.Name, LocalizationManager.UICulture) : port.ToString();
        }

        private void OnSelectPort(object sender, EventArgs args)
        {
            PortSelectionWindow win = new PortSelectionWindow(DEFAULT_EXTENSION_PORT, port);
            int wResponse = win.Run();
            // Apply takes the port chosen in the window and Accept takes the window's default. Any
            // other response leaves the port unchanged.
            if (wResponse == (int)ResponseType.Apply)
            {
                Port = win.Port;
            }
            else if (wResponse == (int)ResponseType.Accept)
            {
                Port = win.DefaultPort;
            }

            win.Destroy();
        }

        private void OnEnableHttpListenerToggle(object sender, EventArgs args)
        {
            // Every widget in the listener size group follows the check box, so turning the
            // listener off greys out its settings.
            sgListener.Widgets.ForEach((w) =>
            {
                w.Sensitive = chkHttpListener.Active;
            });
        }

        private void OnChanges(object sender, EventArgs args)
        {
            // The changes label shows when the listener state or the port differs from the saved
            // options. For example, with 19443 saved and 20000 selected, the label appears.
            lblChanges.Visible = chkHttpListener.Active != !OptionManager.Options.DisableHttpLinker || (Port != OptionManager.Options.HttpBrowserLinkerRDMPort);
        }

        private void OnButtonReleased(object sender, ButtonReleaseEventArgs args)
        {
            // Button 3 is the right mouse button; it opens the association context menu.
            if (args.Event.Button == 3)
            {
                this.mnuAssociations.Popup();
            }
        }

        private void OnRemoveKey(object sender, EventArgs args)
        {
            // Nothing happens without a selected row or when the model is not a ListStore.
            if (!tvDwlAssociations.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
            {
                return;
            }

            if (!(model is ListStore store))
            {
                return;
            }

            DwlKeyItem key = store.GetValue(iter, COLUMN_VALUE) as DwlKeyItem;

            // The row disappears at once, but the key leaves the options only when Save runs.
            store.Remove(ref iter);
            dwlKeyToDelete.Add(key);
        }

        /// <summary>
        /// Parses one stored association string of the form Id|key|name|creation date|last used
        /// date.
        /// </summary>
        public class DwlKeyItem
        {
            private readonly string key;
            
            public DwlKeyItem(string data)
            {
                string[] strTab = data.Split('|');

                // Any other part count leaves every property null; LoadDwlKeys drops such items
                // through their null Id.
                if (strTab.Length != 5)
                {
                    return;
                }

                Id = strTab[0];
                key = strTab[1];
                FriendlyName = strTab[2];
                CreationDate = strTab[3];
                LastUsedDate = strTab[4];

            }

            public string CreationDate { get; private set; }

            public string FriendlyName { get; private set; }

            public string Id { get; private set; }

            /// <summary>
            /// Shows the first four characters padded with '*' to eight, so "abcd1234xyz" becomes
            /// "abcd****". It is empty when no key was parsed.
            /// </summary>
            public string Key => key != null ? key.Substring(0, 4).PadRight(8, '*') : string.Empty;

            public string LastUsedDate { get; private set; }

            /// <summary>
            /// Removes this association from the options at once, unlike the queued removal in
            /// OnRemoveKey.
            /// </summary>
            public void Delete()
            {
                OptionManager.Options.RemoveDwlKey(Id);
            }
        }
    }
}
