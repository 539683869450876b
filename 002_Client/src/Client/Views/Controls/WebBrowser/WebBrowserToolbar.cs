using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Views.Controls.WebBrowser
{
    /// <summary>
    /// The toolbar of an embedded web page: back, forward, refresh or stop, home, the address, find, auto-fill and typing macro.
    /// </summary>
    public class WebBrowserToolbar : Box
    {
        #region Variables
        private readonly Button butBack = CreateButton("go-previous");
        private readonly Button butForward = CreateButton("go-next");
        private readonly Button butRefresh = CreateButton("view-refresh");
        private readonly Button butStop = CreateButton("process-stop");
        private readonly Button butHome = CreateButton("go-home");
        private readonly Button butFind = CreateButton("edit-find");
        private readonly Button butAutoFill = CreateButton("dialog-password");
        private readonly Button butTypingMacro = CreateButton("input-keyboard");
        private readonly Entry txtUrl = new Entry { Hexpand = true };
        private readonly Image imgFavicon = new Image();
        private readonly Spinner progressRoller = new Spinner();
        #endregion

        #region Constructors
        public WebBrowserToolbar() : base(Orientation.Horizontal, 3)
        {
            this.BorderWidth = 3;

            this.butBack.Clicked += (sender, args) => this.Controller?.GoBack();
            this.butForward.Clicked += (sender, args) => this.Controller?.GoForward();
            this.butRefresh.Clicked += (sender, args) => this.Controller?.RefreshPage();
            this.butStop.Clicked += (sender, args) => this.Controller?.Stop();
            this.butHome.Clicked += (sender, args) => this.Controller?.NavigateHome();
            this.butFind.Clicked += (sender, args) => this.Controller?.Find();
            this.butAutoFill.Clicked += (sender, args) => this.Controller?.FillAutoLogin(false, out _);
            this.butTypingMacro.Clicked += (sender, args) => this.Controller?.ExecuteTypingMacro();
            this.txtUrl.Activated += (sender, args) => this.Controller?.Navigate();

            this.PackStart(this.butBack, false, false, 0);
            this.PackStart(this.butForward, false, false, 0);
            this.PackStart(this.butRefresh, false, false, 0);
            this.PackStart(this.butStop, false, false, 0);
            this.PackStart(this.butHome, false, false, 0);
            this.PackStart(this.imgFavicon, false, false, 3);
            this.PackStart(this.txtUrl, true, true, 0);
            this.PackStart(this.progressRoller, false, false, 3);
            this.PackStart(this.butFind, false, false, 0);
            this.PackStart(this.butAutoFill, false, false, 0);
            this.PackStart(this.butTypingMacro, false, false, 0);
        }
        #endregion

        #region Properties
        public IWebBrowserToolbarController Controller { get; set; }

        public Connection CurrentConnection { get; set; }

        public Daldevel.Drawing.Image Favicon
        {
            set => this.imgFavicon.Pixbuf = value?.ToPixbuf();
        }

        public string Url
        {
            get => this.txtUrl.Text;
            set => this.txtUrl.Text = value ?? string.Empty;
        }
        #endregion

        #region Methods
        public void SetControlStates()
        {
            this.butBack.Sensitive = this.Controller?.CanGoBack ?? false;
            this.butForward.Sensitive = this.Controller?.CanGoForward ?? false;
            this.butFind.Visible = this.Controller?.CanFind ?? false;
            this.butAutoFill.Visible = this.Controller?.SupportAutoFillLogin ?? false;
            this.butTypingMacro.Visible = this.Controller?.SupportTypingMacro ?? false;
        }

        public void StartProgressRoller()
        {
            this.progressRoller.Start();
            this.butStop.Visible = true;
            this.butRefresh.Visible = false;
        }

        public void StopProgressRoller()
        {
            this.progressRoller.Stop();
            this.butStop.Visible = false;
            this.butRefresh.Visible = true;
        }

        private static Button CreateButton(string iconName)
        {
            return new Button(Image.NewFromIconName(iconName, IconSize.SmallToolbar)) { Relief = ReliefStyle.None };
        }
        #endregion
    }
}
