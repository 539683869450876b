using Client.Controls;
using Gtk;

namespace Client.Views.Controls.WebBrowser
{
    /// <summary>
    /// The find bar of an embedded web page: the text to find, next, previous and close.
    /// </summary>
    public class WebBrowserSearchBar : Box
    {
        #region Variables
        private readonly WebView webView;
        private readonly Entry txtSearch = new Entry { Hexpand = true };
        #endregion

        #region Constructors
        public WebBrowserSearchBar(WebView webView) : base(Orientation.Horizontal, 3)
        {
            this.webView = webView;
            this.BorderWidth = 3;
            this.NoShowAll = true;

            var butPrevious = new Button(Image.NewFromIconName("go-up", IconSize.SmallToolbar)) { Relief = ReliefStyle.None };
            var butNext = new Button(Image.NewFromIconName("go-down", IconSize.SmallToolbar)) { Relief = ReliefStyle.None };
            var butClose = new Button(Image.NewFromIconName("window-close", IconSize.SmallToolbar)) { Relief = ReliefStyle.None };

            this.txtSearch.Changed += (sender, args) => this.webView.Find(this.txtSearch.Text);
            this.txtSearch.Activated += (sender, args) => this.webView.FindNext();
            butPrevious.Clicked += (sender, args) => this.webView.FindPrevious();
            butNext.Clicked += (sender, args) => this.webView.FindNext();
            butClose.Clicked += (sender, args) => this.Visible = false;

            this.PackStart(this.txtSearch, true, true, 0);
            this.PackStart(butPrevious, false, false, 0);
            this.PackStart(butNext, false, false, 0);
            this.PackStart(butClose, false, false, 0);

            this.txtSearch.Show();
            butPrevious.Show();
            butNext.Show();
            butClose.Show();
        }
        #endregion

        #region Methods
        protected override void OnShown()
        {
            base.OnShown();
            this.txtSearch.GrabFocus();
        }

        protected override void OnHidden()
        {
            base.OnHidden();
            this.webView.FindFinish();
        }
        #endregion
    }
}
