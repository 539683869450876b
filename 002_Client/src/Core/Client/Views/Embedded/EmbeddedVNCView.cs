/*
 * Hosts a VNCControl as an embedded session tab. Setup must run first, because it creates the
 * control that every other member uses and copies its display style. Connection is asynchronous:
 * Connect does nothing itself, OnConnect stores the control's result code, and OnConnectCompleted
 * continues only when that code is 0. Detach and Attach move the control out of this view and back
 * into it, and thumbnails are not captured while it is detached.
 */
using Client.Controls.TabControl;
using Client.Enums;
using Client.Interfaces;
using Client.Views.Controls.Sessions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;

namespace Client.Views.Embedded
{
    public class EmbeddedVNCView : BaseEmbeddedView
    {
        private VNCControl control;
        /// <summary>
        /// Starts at int.MaxValue, so OnConnectCompleted reports failure unless OnConnect has
        /// stored a result of 0.
        /// </summary>
        private int status = int.MaxValue;

        public EmbeddedVNCView(EmbeddedConnectionResult result) : base(result)
        {

        }

        public override bool CanLiveDisplay => true;
        public override bool CanTypeClipboard => true;

        public override bool Connected => control?.IsConnected ?? false;
        protected override bool UseAsyncConnect => true;

        public override void Attach()
        {
            control.SessionView.SwitchDisplayStyle(DisplayStyle);
            control.ResetSessionViewSize();
            this.control.SizeAllocate(new Rectangle(0, 0, this.Allocation.Width, this.Allocation.Height));
            this.Add(control);
            IsDetached = false;
        }

        public override bool Connect()
        {
            return true;
        }

        /// <summary>
        /// Resets the session view to its natural size (-1, -1) and switches it to Scale before
        /// handing the control out. Attach later restores the saved DisplayStyle and sizes the
        /// control to this view's allocation.
        /// </summary>
        public override Gtk.Widget Detach()
        {
            control.SessionView.SetSize(-1, -1);
            control.SessionView.SwitchDisplayStyle(Client.Enums.DisplayStyle.Scale);
            this.Remove(control);
            IsDetachRequested = false;
            IsDetached = true;
            return control;
        }
        
        public override void Disconnect()
        {
            base.Disconnect();
            control.Disconnect();
        }

        public override void DispatchInput(INPUT[] inputs)
        {
            control.DispatchInput(inputs);
        }

        public override void ExecuteSpecialCommand(string name)
        {
            // Only "CtrlAltDel", the Name given to the menu item in GetSpecialCommands, does
            // anything. Other names are ignored.
            switch (name)
            {
                case "CtrlAltDel":
                    control.SendCtrlAltDel();
                    break;
            }
        }

        public override Gtk.MenuItem[] GetSpecialCommands()
        {
            return new[]
            {
                new Gtk.MenuItem()
                {
                    Name = "CtrlAltDel",
                    Label = UIResources.mnuSendCtrlAltDelete
                },
            };
        }

        public override void FocusContent()
        {
            control.GrabFocus();
        }

        public override ThumbnailInfo GetThumbnail(int width, int height)
        {
            // No image is captured from a detached or soon-detached control. The ThumbnailInfo
            // built with true is returned instead.
            if (IsDetached || IsDetachRequested)
            {
                return new ThumbnailInfo(this, true);
            }

            Pixbuf pic = control.GetThumbnail(width, height);

            return new ThumbnailInfo(this, pic);
        }

        public override bool Setup(Daldevel.RemoteDesktopManager.Business.Connection connection, OpenConnectionMode mode)
        {
            control = new VNCControl();
            var result = control.Setup(connection);
            DisplayStyle = control.DisplayStyle;
            return result;
        }

        protected override void CancelConnect()
        {
            control.Cancel();
        }

        protected override void OnConnect()
        {
            status = control.Connect();
        }

        protected override bool OnConnectCompleted()
        {
            if (status != 0)
            {
                return false;
            }

            // Runs the control's post-connect step and moves keyboard focus into it before
            // reporting success.
            control.PerformAfterConnect();

            FocusContent();

            return true;
        }

        protected override void OnShown()
        {
            base.OnShown();

            // The control is added to this view when the view is first shown, not in Setup.
            this.Add(control);
            this.ShowAll();
        }
    }
}
