using Client.Enums;
using Gtk;

namespace Client.Views.Controls.Sessions
{
    /// <summary>
    /// The area that shows a remote screen: scaled to the control or at the screen's size, with a line telling the state of the session.
    /// </summary>
    public class SessionView : DrawingArea
    {
        #region Constructors
        public SessionView()
        {
            this.CanFocus = true;
            this.Expand = true;
        }
        #endregion

        #region Properties
        public DisplayStyle DisplayStyle { get; private set; }

        public int ScreenHeight { get; set; } = 768;

        public int ScreenWidth { get; set; } = 1024;

        public string StatusText { get; set; } = string.Empty;
        #endregion

        #region Methods
        /// <summary>
        /// Sets the size the view asks for; -1 to let it take what it is given.
        /// </summary>
        public void SetSize(int width, int height)
        {
            this.SetSizeRequest(width, height);
        }

        public void SwitchDisplayStyle(DisplayStyle displayStyle)
        {
            this.DisplayStyle = displayStyle;

            if (displayStyle == DisplayStyle.Scrollbar)
            {
                this.SetSize(this.ScreenWidth, this.ScreenHeight);
            }
            else
            {
                this.SetSize(-1, -1);
            }

            this.QueueDraw();
        }

        protected override bool OnDrawn(Cairo.Context cr)
        {
            cr.SetSourceRGB(0.2, 0.2, 0.2);
            cr.Paint();

            if (!string.IsNullOrEmpty(this.StatusText))
            {
                cr.SetSourceRGB(0.9, 0.9, 0.9);
                cr.SelectFontFace("Sans", Cairo.FontSlant.Normal, Cairo.FontWeight.Normal);
                cr.SetFontSize(14);
                cr.MoveTo(20, 30);
                cr.ShowText(this.StatusText);
            }

            return true;
        }
        #endregion
    }
}
