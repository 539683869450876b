/*
 * Hosts one embedded remote session inside a GTK event box and drives its connection lifecycle,
 * leaving the protocol work to subclasses through virtual hooks. When a subclass sets
 * UseAsyncConnect, the first size allocation starts a BackgroundWorker that runs OnConnect off the
 * UI thread, while a timer guards it with AsyncTimeout. The worker's completion calls
 * OnConnectCompleted, and a false result or a cancellation closes the view through
 * EmbeddedViewManager. Later allocations go to Resize instead. LateClose defers closing the
 * connection result by half a second through a timer that disarms itself.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Timers;

using Gtk;

using Client.Enums;
using Client.Interfaces;
using Client.Menus;
using Client.Views;
using Client.Views.Controls;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using OpenConnectionMode = Daldevel.RemoteDesktopManager.OpenConnectionMode;

namespace Client.Views.Embedded
{
    public class BaseEmbeddedView : EventBox, IEmbeddedView, IBaseEmbeddedView
    {
        /// <summary>
        /// Created once in Initialize with Enabled false; LateClose arms it and the elapsed handler
        /// disarms it again, so ConnectionResult.Close runs once per arming.
        /// </summary>
        private System.Timers.Timer lateCloseTimer;
        /// <summary>
        /// Stays null until the first async connect, and OnSizeAllocated uses that null to tell the
        /// first allocation from later ones.
        /// </summary>
        private BackgroundWorker backgroundWorkerConnect;
        /// <summary>
        /// Replaced by each ConnectAsync call; the worker's completion and Disconnect stop it so
        /// the timeout does not fire after the connect has finished.
        /// </summary>
        private System.Timers.Timer connectTimer;

        /// <summary>
        /// Both constructors share Initialize so the timers and event wiring exist whichever GTK
        /// construction path is used.
        /// </summary>
        protected BaseEmbeddedView(EmbeddedConnectionResult result)
        {
            Initialize(result);
        }

        protected BaseEmbeddedView(EmbeddedConnectionResult result, IntPtr raw) : base(raw)
        {
            Initialize(result);
        }

        public virtual bool CanClose => true;

        public virtual bool CanLiveDisplay => false;

        public virtual bool CanTypeClipboard => false;

        public virtual bool Connected => false;

        public Daldevel.RemoteDesktopManager.Business.Connection Connection { get; set; }

        public EmbeddedConnectionResult ConnectionResult { get; set; }

        public int Height => AllocatedHeight;

        public bool IsDetached { get; protected set; }

        public bool IsDetachRequested { get; protected set; }

        public virtual bool IsRDP => false;

        public int Width => AllocatedWidth;

        protected DisplayStyle DisplayStyle { get; set; }

        /// <summary>
        /// Subclasses that return true connect from the first SizeAllocated event through OnConnect
        /// and OnConnectCompleted, not through Connect.
        /// </summary>
        protected virtual bool UseAsyncConnect => false;
        
        /// <summary>
        /// Milliseconds the background connect may run before the timer tries to cancel it; for
        /// example, 15 * 1000 gives 15 seconds.
        /// </summary>
        protected virtual int AsyncTimeout => 15 * 1000;
        
        public virtual void Attach()
        { }

        public virtual void Close()
        { }

        /// <summary>
        /// Returning true is the default for views that need no synchronous connect step.
        /// </summary>
        public virtual bool Connect()
        {
            return true;
        }

        public virtual Widget Detach()
        {
            return null;
        }

        public virtual void Disconnect()
        {
            // Cancellation is attempted only when a worker exists, permits cancellation and is
            // still running, so a disconnect after the connect has finished does not call
            // CancelConnect.
            if (backgroundWorkerConnect != null && backgroundWorkerConnect.WorkerSupportsCancellation && backgroundWorkerConnect.IsBusy)
            {
                backgroundWorkerConnect.CancelAsync();
                CancelConnect();
            }

            connectTimer?.Stop();
        }

        public virtual void DispatchInput(Daldevel.RemoteDesktopManager.INPUT[] inputs)
        { }

        public virtual void ExecuteSpecialCommand(string name)
        { }

        public virtual void FocusContent()
        { }

        public virtual Menu GetEmbeddedMenu()
        {
            return new EmbeddedMenu(this);
        }

        public virtual MenuItem[] GetSpecialCommands()
        {
            return new MenuItem[0];
        }

        public virtual ThumbnailInfo GetThumbnail(int width, int height)
        {
            return null;
        }
        
        public virtual void LogOffMacro()
        { }

        /// <summary>
        /// Reconnect runs on the calling thread, so the 500 ms sleep blocks that thread between
        /// tearing down and reconnecting.
        /// </summary>
        public virtual void Reconnect()
        {
            Disconnect();

            Thread.Sleep(500);

            if (UseAsyncConnect)
            {
                ConnectAsync();
            }
            else
            {
                // The bool result of Connect is discarded here; a failed synchronous reconnect is
                // not reported by this method.
                Connect();
            }
        }

        public void RequestDetach()
        {
            IsDetachRequested = true;
        }

        public virtual bool Setup(Daldevel.RemoteDesktopManager.Business.Connection connection, OpenConnectionMode mode)
        {
            return true;
        }

        public virtual void Terminate()
        { }

        /// <summary>
        /// Replaces the current child with a full-size box holding a word-wrapped label. The work
        /// is marshalled through ThreadManager.Invoke because GTK widgets must be changed on the UI
        /// thread.
        /// </summary>
        protected void ShowEmbeddedError(string message)
        {
            ThreadManager.Invoke(() =>
            {
                var old = Child;
                Remove(old);

                var box = new Box(Orientation.Horizontal, 5)
                {
                    RedrawOnAllocate = true,
                    HeightRequest = Allocation.Height,
                    WidthRequest = Allocation.Width,
                    Halign = Align.Fill,
                    Valign = Align.Fill,
                    Hexpand = true,
                    Vexpand = true,
                    HexpandSet = true,
                    VexpandSet = true,
                    Visible = true,
                };

                box.Add(new Label(message)
                {
                    Halign = Align.Fill,
                    Valign = Align.Fill,
                    WidthChars = 100,
                    LineWrap = true,
                    Wrap = true,
                    LineWrapMode = Pango.WrapMode.Word,
                    RedrawOnAllocate = true,
                    Hexpand = true,
                    Vexpand = true,
                    HexpandSet = true,
                    VexpandSet = true,
                    Visible = true,
                });

                box.ShowAll();

                Add(box);
                ShowAll();

                // Allocating the box with the view's current Allocation makes the error fill the
                // area at once instead of waiting for the next layout pass.
                box.SizeAllocate(Allocation);
            }, false, false);
        }
        
        protected virtual void CancelConnect()
        {
            return;
        }
        
        protected virtual void OnConnect()
        { }

        protected virtual bool OnConnectCompleted()
        {
            return true;
        }

        protected virtual void Resize(Gdk.Rectangle newSize)
        { }

        /// <summary>
        /// Safe to call from a connector callback, because the close itself happens 500 ms later on
        /// the timer thread.
        /// </summary>
        protected void LateClose()
        {
            lateCloseTimer.Enabled = true;
        }

        /// <summary>
        /// A new worker and a new timer are created on each call, which replaces the references
        /// used by Disconnect and the completion handler.
        /// </summary>
        private void ConnectAsync()
        {
            backgroundWorkerConnect = new BackgroundWorker
            {
                WorkerSupportsCancellation = false
            };

            backgroundWorkerConnect.DoWork += Background_Connect;
            backgroundWorkerConnect.RunWorkerCompleted += Background_ConnectCompleted;
            backgroundWorkerConnect.RunWorkerAsync();

            connectTimer = new System.Timers.Timer(this.AsyncTimeout);
            // The handler stops its own timer first, so the timeout acts at most once per connect.
            connectTimer.Elapsed += (sender, e) =>
            {
                connectTimer.Stop();

                if (backgroundWorkerConnect.IsBusy)
                {
                    backgroundWorkerConnect.CancelAsync();
                    CancelConnect();
                }
            };
            connectTimer.Start();
        }
        
        private void Initialize(EmbeddedConnectionResult result)
        {
            ConnectionResult = result;

            if (result != null)
            {
                Connection = result.Connection;
            }

            // Pointer motion events are not delivered to an event box unless this mask is added.
            AddEvents((int)Gdk.EventMask.PointerMotionMask);

            Realized += OnRealized;
            SizeAllocated += OnSizeAllocated;

            // With 500 ms, a LateClose call closes the connection result about half a second
            // later.
            lateCloseTimer = new System.Timers.Timer(500)
            {
                Enabled = false
            };
            lateCloseTimer.Elapsed += LateClose;
        }

        /// <summary>
        /// Runs on the worker thread, so OnConnect overrides must not touch GTK widgets directly.
        /// </summary>
        private void Background_Connect(object sender, DoWorkEventArgs e)
        {
            OnConnect();

            if (backgroundWorkerConnect.WorkerSupportsCancellation && backgroundWorkerConnect.CancellationPending)
            {
                connectTimer?.Stop();

                e.Cancel = true;

                Disconnect();
            }
        }

        /// <summary>
        /// A cancelled run skips OnConnectCompleted and leaves result false, so both cancellation
        /// and a failed completion close the view.
        /// </summary>
        private void Background_ConnectCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            connectTimer?.Stop();
            
            bool result = false;

            if (!e.Cancelled)
            {
                result = OnConnectCompleted();
            }
            
            if (!result)
            {
                EmbeddedViewManager.Close(this);
            }
        }

        private void LateClose(object sender, EventArgs e)
        {
            lateCloseTimer.Enabled = false;
            ConnectionResult?.Close();
        }

        private void OnRealized(object sender, EventArgs args)
        {
            HasFocus = true;

            // The handler sets keyboard focus before base realization runs.
            base.OnRealized();
        }

        private void OnSizeAllocated(object sender, Gtk.SizeAllocatedArgs args)
        {
            base.OnSizeAllocated(args.Allocation);

            // Only the first allocation of an async view starts the connect; that allocation is
            // not forwarded to Resize, and every later one is.
            if (UseAsyncConnect && backgroundWorkerConnect == null)
            {
                ConnectAsync();
            }
            else
            {
                Resize(args.Allocation);
            }
        }
    }
}
