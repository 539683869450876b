/*
 * Frame holding a single translated information label, whose text the caller reads and replaces
 * through Text. The label is bound by Autoconnect from the builder's "MainView" object before
 * Translate runs.
 */
using Client.Helpers;

namespace Client.Views.Controls {
    public class InfoTextView : Gtk.Frame {
        #region Variables
        [Gtk.Builder.Object] private readonly Gtk.Label lblInformation = null;
        #endregion

        #region Constructors
        public InfoTextView() : this(BuilderHelper.CreateBuilder(@"Views/Controls/InfoTextView.cs")) { }
        private InfoTextView(Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainView")) {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        #region System.String
        public string Text {
            get => lblInformation.Text;
            set => lblInformation.Text = value;
        }
        #endregion
    }
}
