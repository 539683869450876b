/*
 * Four-tab editor for which SSH cipher, host key, key exchange and MAC algorithms are enabled.
 * LoadSshAlgorithms fills one ListStore per tab from an SshAlgorithms object. The toggle handlers
 * flip the enabled flag of a clicked row. SaveSshAlgorithms builds a new SshAlgorithms from the
 * rows' current flags. Each row holds the display name, SSH name and enabled flag, in that column
 * order.
 */
using Client.Helpers;
using Daldevel.Protocols;

namespace Client.Views.Controls {
    public class TerminalAlgorithmSupportView : Gtk.Notebook {
        #region Constants
        /// <summary>
        /// Column 0, the display name, is only shown, so no constant is kept for it. These indices
        /// must match the value order used in InitializeList.
        /// </summary>
        private const int MODEL_SSHNAME_COLUMN = 1;
        private const int MODEL_ENABLED_COLUMN = 2;
        #endregion

        #region Variables
        [Gtk.Builder.Object] private readonly Gtk.TreeView tvCipher = null;
        [Gtk.Builder.Object] private readonly Gtk.TreeView tvHostKey = null;
        [Gtk.Builder.Object] private readonly Gtk.TreeView tvKex = null;
        [Gtk.Builder.Object] private readonly Gtk.TreeView tvMac = null;
        [Gtk.Builder.Object] private readonly Gtk.ListStore storeCipher = null;
        [Gtk.Builder.Object] private readonly Gtk.ListStore storeHostKey = null;
        [Gtk.Builder.Object] private readonly Gtk.ListStore storeKex = null;
        [Gtk.Builder.Object] private readonly Gtk.ListStore storeMac = null;

        private SshAlgorithms sshAlgorithms;
        #endregion

        #region Constructors
        public TerminalAlgorithmSupportView() : this(BuilderHelper.CreateBuilder(@"Views/Controls/TerminalAlgorithmSupportView.cs")) { }
        private TerminalAlgorithmSupportView(Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainView")) {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        public void LoadSshAlgorithms(SshAlgorithms algorithms) {
            sshAlgorithms = algorithms;
            // A null argument empties all four lists instead of failing, so a later save walks no
            // rows.
            if (sshAlgorithms != null) {
                InitializeList(sshAlgorithms.GetCipherList(), storeCipher);
                InitializeList(sshAlgorithms.GetHostKeyList(), storeHostKey);
                InitializeList(sshAlgorithms.GetKexList(), storeKex);
                InitializeList(sshAlgorithms.GetMacList(), storeMac);
            } else {
                storeCipher.Clear();
                storeHostKey.Clear();
                storeKex.Clear();
                storeMac.Clear();
            }
        }

        public SshAlgorithms SaveSshAlgorithms() {
            // A new object is built on every call, not the one passed to LoadSshAlgorithms, and
            // each row's enabled flag is applied to it by SSH name.
            SshAlgorithms algorithms = new SshAlgorithms();

            tvCipher.Model.Foreach((model, path, iter) => {
                algorithms.SetCipherEnable((string)model.GetValue(iter, MODEL_SSHNAME_COLUMN), (bool)model.GetValue(iter, MODEL_ENABLED_COLUMN));
                // Returning false tells the GTK model walk to continue, so every row is visited.
                return false;
            });

            tvHostKey.Model.Foreach((model, path, iter) => {
                algorithms.SetHostKeyEnable((string)model.GetValue(iter, MODEL_SSHNAME_COLUMN), (bool)model.GetValue(iter, MODEL_ENABLED_COLUMN));
                return false;
            });

            tvKex.Model.Foreach((model, path, iter) => {
                algorithms.SetKexEnable((string)model.GetValue(iter, MODEL_SSHNAME_COLUMN), (bool)model.GetValue(iter, MODEL_ENABLED_COLUMN));
                return false;
            });

            tvMac.Model.Foreach((model, path, iter) => {
                algorithms.SetMacEnable((string)model.GetValue(iter, MODEL_SSHNAME_COLUMN), (bool)model.GetValue(iter, MODEL_ENABLED_COLUMN));
                return false;
            });

            return algorithms;
        }

        private void InitializeList(SshAlgorithms.Item[] itemList, Gtk.ListStore store) {
            // Clearing first means a second load replaces the rows instead of appending
            // duplicates.
            store.Clear();

            foreach (SshAlgorithms.Item item in itemList) {
                // Values go in as display name, SSH name and enabled flag, matching columns 0, 1
                // and 2.
                store.AppendValues(item.DisplayName, item.SshName, item.IsEnabled);
            }
        }

        private void OnCipherToggle(object sender, Gtk.ToggledArgs args) {
            // The path arrives as a string from the toggle signal, and a path with no row is
            // ignored.
            if (!storeCipher.GetIter(out Gtk.TreeIter iter, new Gtk.TreePath(args.Path))) {
                return;
            }

            // Flips the stored flag so the next SaveSshAlgorithms sees the new value. The other
            // three handlers do the same for their own stores.
            storeCipher.SetValue(iter, MODEL_ENABLED_COLUMN, !(bool)storeCipher.GetValue(iter, MODEL_ENABLED_COLUMN));
        }

        private void OnHostKeyToggle(object sender, Gtk.ToggledArgs args) {
            if (!storeHostKey.GetIter(out Gtk.TreeIter iter, new Gtk.TreePath(args.Path))) {
                return;
            }

            storeHostKey.SetValue(iter, MODEL_ENABLED_COLUMN, !(bool)storeHostKey.GetValue(iter, MODEL_ENABLED_COLUMN));
        }

        private void OnKexToggle(object sender, Gtk.ToggledArgs args) {
            if (!storeKex.GetIter(out Gtk.TreeIter iter, new Gtk.TreePath(args.Path))) {
                return;
            }

            storeKex.SetValue(iter, MODEL_ENABLED_COLUMN, !(bool)storeKex.GetValue(iter, MODEL_ENABLED_COLUMN));
        }

        private void OnMacToggle(object sender, Gtk.ToggledArgs args) {
            if (!storeMac.GetIter(out Gtk.TreeIter iter, new Gtk.TreePath(args.Path))) {
                return;
            }

            storeMac.SetValue(iter, MODEL_ENABLED_COLUMN, !(bool)storeMac.GetValue(iter, MODEL_ENABLED_COLUMN));
        }
    }
}
