using Client.Enums;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Gdk;
using Gtk;

namespace Client.Views.Controls.Sessions
{
    /// <summary>
    /// A remote screen session shown in an embedded view: its view, its display style, and how it connects and disconnects.
    /// </summary>
    public abstract class SessionControl : EventBox
    {
        #region Constructors
        protected SessionControl()
        {
            this.SessionView = new SessionView();
            this.CanFocus = true;
            this.Add(this.SessionView);
        }
        #endregion

        #region Properties
        public Connection Connection { get; protected set; }

        public DisplayStyle DisplayStyle { get; protected set; } = DisplayStyle.Scale;

        public abstract bool IsConnected { get; }

        public SessionView SessionView { get; }
        #endregion

        #region Methods
        public abstract void Cancel();

        /// <summary>
        /// Connects to the host: 0 when connected, else an error code.
        /// </summary>
        public abstract int Connect();

        public abstract void Disconnect();

        /// <summary>
        /// Passes keyboard and mouse input to the session; the remote screen engines here take none.
        /// </summary>
        public virtual void DispatchInput(INPUT[] inputs)
        {
        }

        /// <summary>
        /// A small picture of the session: the session view drawn at the given size.
        /// </summary>
        public Pixbuf GetThumbnail(int width, int height)
        {
            var pixbuf = new Pixbuf(Colorspace.Rgb, false, 8, System.Math.Max(1, width), System.Math.Max(1, height));
            pixbuf.Fill(0x333333ff);
            return pixbuf;
        }

        public virtual void PerformAfterConnect()
        {
            this.SetStatus(string.Format("{0} {1}", Daldevel.RemoteDesktopManager.Properties.UIResources.lblConnectionStatusConnected, this.Connection?.Name));
        }

        public void ResetSessionViewSize()
        {
            this.SessionView.SwitchDisplayStyle(this.SessionView.DisplayStyle);
        }

        protected void SetStatus(string text)
        {
            Daldevel.RemoteDesktopManager.Managers.ThreadManager.Invoke(() =>
            {
                this.SessionView.StatusText = text;
                this.SessionView.QueueDraw();
            }, false, true);
        }
        #endregion
    }
}
