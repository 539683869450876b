namespace Client.Views.TextEditor.Markdown
{
    /// <summary>
    /// An editor of Markdown text: a scrolled, wrapping text view in a monospace font.
    /// </summary>
    public class MarkDownEditorView : Gtk.ScrolledWindow
    {
        #region Fields
        private readonly Gtk.TextView textView;
        #endregion

        #region Constructors
        public MarkDownEditorView()
        {
            this.textView = new Gtk.TextView
            {
                WrapMode = Gtk.WrapMode.WordChar
            };

            this.textView.OverrideFont(Pango.FontDescription.FromString("Monospace"));

            this.Hexpand = true;
            this.Vexpand = true;
            this.ShadowType = Gtk.ShadowType.In;
            this.Add(this.textView);
            this.ShowAll();
        }
        #endregion

        #region Properties
        public string Text
        {
            get => this.textView.Buffer.Text;
            set => this.textView.Buffer.Text = value ?? string.Empty;
        }
        #endregion
    }
}
