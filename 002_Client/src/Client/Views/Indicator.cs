using Gtk;

namespace Client.Views
{
    /// <summary>
    /// The program's icon in the system tray, with its menu; shown while its status is active.
    /// </summary>
    public class Indicator
    {
        #region Fields
        private readonly StatusIcon statusIcon;
        private IndicatorStatus status;
        #endregion

        #region Constructors
        public Indicator(string id, string iconFileName, IndicatorCategory category)
        {
            this.ID = id;
            this.Category = category;
            this.statusIcon = System.IO.File.Exists(iconFileName) ? new StatusIcon(iconFileName) : StatusIcon.NewFromIconName("application-x-executable");
            this.statusIcon.Title = id;
            this.statusIcon.PopupMenu += this.OnPopupMenu;
            this.statusIcon.Activate += this.OnActivate;
            this.Status = IndicatorStatus.Passive;
        }
        #endregion

        #region Properties
        public IndicatorCategory Category { get; }

        public string ID { get; }

        public Menu Menu { get; set; }

        public IndicatorStatus Status
        {
            get { return this.status; }
            set
            {
                this.status = value;
                this.statusIcon.Visible = value == IndicatorStatus.Active;
            }
        }
        #endregion

        #region Methods
        private void OnActivate(object sender, System.EventArgs e)
        {
            this.PopupMenu(1, Global.CurrentEventTime);
        }

        private void OnPopupMenu(object sender, PopupMenuArgs args)
        {
            this.PopupMenu((uint)args.Args[0], (uint)args.Args[1]);
        }

        private void PopupMenu(uint button, uint activateTime)
        {
            if (this.Menu == null)
            {
                return;
            }

            this.Menu.ShowAll();
            this.statusIcon.PresentMenu(this.Menu, button, activateTime);
        }
        #endregion
    }
}
