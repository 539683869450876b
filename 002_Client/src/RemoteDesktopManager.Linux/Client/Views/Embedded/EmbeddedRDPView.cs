/*
 * Hosts an RDP session control inside an embedded tab and manages its connection life cycle,
 * display modes and automatic reconnects. Setup creates the RDPControl and subscribes
 * DealWithError. OnConnect and OnConnectCompleted run the connection and record its status. Attach
 * and Detach move the control in and out of the tab. Three System.Timers.Timer instances drive
 * deferred work: a 500 ms timer for smart-resize reconnects, a 500 ms retry timer for
 * auto-reconnect, and a 60 s timer that resets the retry counter. The fields status,
 * disconnecting, userInitiatedDisconnect and CanSmartReconnect are shared between these paths and
 * decide whether an error or a resize leads to a reconnect, an error display or nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Timers;
using Client.Views.Controls.Sessions;
using Daldevel.NativeSessions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Timer = System.Timers.Timer;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Client.Views.Embedded
{
    public class EmbeddedRDPView : BaseEmbeddedView
    {
        //~ Class member

        private readonly Timer autoReconnectTimer;
        /// <summary>
        /// Started together with the auto-reconnect timer. With the default AutoReset it keeps
        /// clearing the control's attempt counter every 60 s once started.
        /// </summary>
        private readonly Timer reconnectAttemptCountResetTimer;
        /// <summary>
        /// Restarted on each resize while smart resize is on, so a reconnect happens only after 500
        /// ms with no further resize.
        /// </summary>
        private readonly Timer smartReconnectTimer;
        private RDPControl control;
        private bool disconnecting;
        /// <summary>
        /// Stays -1 until OnConnect stores the result of control.Connect; 0 means success.
        /// DealWithError ignores errors while it is -1.
        /// </summary>
        private int status = -1;
        /// <summary>
        /// Set when the remote side reports one of the disconnect codes in DealWithError, so later
        /// errors from the same session are ignored; cleared on the next OnConnect.
        /// </summary>
        private bool userInitiatedDisconnect;

        //~ Class constructor & destructor

        public EmbeddedRDPView(EmbeddedConnectionResult result)
            : base(result)
        {
            smartReconnectTimer = new Timer
            {
                Interval = 500,
                Enabled = false
            };
            smartReconnectTimer.Elapsed += OnResizeTimer;

            autoReconnectTimer = new Timer
            {
                Interval = 500,
                Enabled = false
            };
            autoReconnectTimer.Elapsed += AutoReconnectTimerElapsed;

            reconnectAttemptCountResetTimer = new Timer
            {
                Interval = 60000, //60s
                Enabled = false
            };
            reconnectAttemptCountResetTimer.Elapsed += ReconnectAttemptCountResetTimerElapsed;
        }
        //~ Class property
        public override bool CanLiveDisplay => true;

        public override bool CanTypeClipboard => true;

        /// <summary>
        /// False while Setup has not yet created the control.
        /// </summary>
        public override bool Connected => control?.IsConnected ?? false;

        public ErrorCodeReceived ErrorCodeReceived { set; get; }

        public override bool IsRDP => true;

        public bool Reconnecting { set; get; }

        /// <summary>
        /// Both sizing properties forward to the control, so they require Setup to have run first.
        /// </summary>
        public bool SmartResolution
        {
            private set => control.SmartReconnectActivated = value;
            get => control.SmartReconnectActivated;
        }

        public bool SmartSizing
        {
            get => control.SmartSizingActivated;
            private set => control.SmartSizingActivated = value;
        }

        protected override bool UseAsyncConnect => true;

        /// <summary>
        /// Gates resize-driven reconnects: false while detached and during connect, true once
        /// attached or connected.
        /// </summary>
        private bool CanSmartReconnect { set; get; }

        //~ Class method


        #region Public Functions

        public override void Attach()
        {
            // Reapplies the tab's display style and size, because Detach switched the control to
            // Scale with an unset size.
            control.SessionView.SwitchDisplayStyle(DisplayStyle);
            control.ResetSessionViewSize();

            control.SizeAllocate(new Rectangle(0, 0, Allocation.Width, Allocation.Height));
            Add(control);

            IsDetached = false;

            CanSmartReconnect = true;

            // If smart resize is on and the control reports a size change since it was detached,
            // the resize reconnect runs at once instead of waiting for a resize event.
            if (control.SmartReconnectActivated)
                if (control.CheckForSmartReconnect(Allocation))
                    OnResizeTimer(this, new EventArgs() as ElapsedEventArgs);
        }

        public override bool Connect()
        {

            // Returns immediately; the real connection work happens in OnConnect.
            return true;
        }

        public override Gtk.Widget Detach()
        {
            // Disables smart reconnect first so resizes while detached do not reconnect, then
            // returns the control for hosting elsewhere.
            CanSmartReconnect = false;
            control.SessionView.SetSize(-1, -1);
            control.SessionView.SwitchDisplayStyle(Client.Enums.DisplayStyle.Scale);
            Remove(control);
            IsDetachRequested = false;
            IsDetached = true;
            return control;
        }

        public override void Disconnect()
        {
            // Set before anything else so DealWithError ignores errors raised by the log-off and
            // disconnect below.
            disconnecting = true;
            base.Disconnect();
            CloseClient();
            control?.Disconnect();

        }

        public override void DispatchInput(INPUT[] inputs)
        {
            control.DispatchInput(inputs);
        }

        public override void FocusContent()
        {
            control.GrabFocus();
        }

        public override ThumbnailInfo GetThumbnail(int width, int height)
        {
            // While detached, or with a detach pending, the control is not captured; a
            // ThumbnailInfo built with true is returned instead.
            if (IsDetached || IsDetachRequested)
                return new ThumbnailInfo(this, true);

            var thumbnail = control.GetThumbnail(width, height);
            return new ThumbnailInfo(this, thumbnail);
        }

        public override void LogOffMacro()
        {
            control.LogOffMacro();
        }


        public override void Reconnect()
        {
            // The Reconnecting flag blocks reentry from the timers and is cleared in finally even
            // when the reconnect throws.
            if (Reconnecting) return;
            try
            {
                // Log-off is skipped during smart-resize or auto-reconnect attempts, so those
                // reconnects reuse the remote session instead of ending it.
                if (!control.SmartReconnecting && !control.AttemptingToReconnect)
                    CloseClient();

                Reconnecting = true;
                base.Reconnect();
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.UnableToReconnect);
                Close();
            }
            finally
            {
                Reconnecting = false;
            }
        }


        public override bool Setup(Connection connection, OpenConnectionMode mode)
        {
            // Each Setup replaces the control and subscribes DealWithError on the new instance;
            // DisplayStyle is then taken from that control's settings.
            control = new RDPControl();
            control.ErrorCodeReceived += DealWithError;
            var result = control.Setup(connection, mode);
            DisplayStyle = control.DisplayStyle;
            return result;
        }

        public void ChangeDisplayMode(RDPScreenSizingMode screenSizingMode)
        {
            // At most one of the two flags ends up true; any other mode clears both.
            SmartResolution = screenSizingMode == RDPScreenSizingMode.SmartResize;
            SmartSizing = screenSizingMode == RDPScreenSizingMode.SmartSizing;
            smartReconnectTimer.Enabled = false;
            // AutoSize shows scrollbars, the two smart modes scale, and only SmartResize starts
            // the resize timer; other modes keep the current display style.
            if (screenSizingMode == RDPScreenSizingMode.AutoSize)
            {
                control.SessionView.SwitchDisplayStyle(Client.Enums.DisplayStyle.Scrollbar);
            }
            else if (screenSizingMode == RDPScreenSizingMode.SmartSizing || screenSizingMode == RDPScreenSizingMode.SmartResize)
            {
                control.SessionView.SwitchDisplayStyle(Client.Enums.DisplayStyle.Scale);
                if (screenSizingMode == RDPScreenSizingMode.SmartResize)
                    smartReconnectTimer.Enabled = true;
            }

            control.ResetSessionViewSize();
        }

        protected override void OnConnect()
        {
            userInitiatedDisconnect = false;
            status = control.Connect();

            // Resize reconnects stay off until OnConnectCompleted sees a successful status.
            CanSmartReconnect = false;
        }

        protected override bool OnConnectCompleted()
        {
            // A non-zero status from control.Connect marks the connect as failed.
            if (status != 0) return false;

            CanSmartReconnect = true;
            control.PerformAfterConnect();
            CanSmartReconnect = false;
            CanSmartReconnect = true;

            FocusContent();
            return true;
        }

        protected override void OnShown()
        {
            base.OnShown();

            Add(control);
            ShowAll();
        }

        protected override void Resize(Rectangle newSize)
        {
            base.Resize(newSize);

            // All three checks must pass: a live session, smart resize enabled, and a view that is
            // attached and connected.
            if (Connected)
                if (control.SmartReconnectActivated)
                    if (CanSmartReconnect)
                    {
                        // Timer not being reset effectively
                        smartReconnectTimer.Enabled = false;
                        smartReconnectTimer.Enabled = true;
                    }
        }
        #endregion

        #region Private Member

        private void AutoReconnectTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Stopped first so only one reconnect runs per tick; it is restarted only on failure.
            autoReconnectTimer.Stop();

            // Once the control's attempt counter drops to 0, the timer is left stopped and retries
            // end.
            if (control.AutoReconnectionAttemps > 0)
            {
                Reconnect();

                // A non-zero status after the reconnect schedules another try 500 ms later;
                // success clears the counter and the retry flag.
                if (status != 0)
                {
                    autoReconnectTimer.Start();
                }
                else
                {
                    control.ResetReconnectAttemps();
                    control.AttemptingToReconnect = false;
                }
            }

        }

        private void CloseClient()
        {
            try
            {
                if (!Connected) return;

                // Because && binds tighter than ||, log-off happens when the connection says True,
                // or when it says Default and the global option is on. Global on with connection
                // False gives no log-off; global off with connection True still logs off.
                if (OptionManager.Options.RDPLogOffWhenDisconnecting && Connection.RDP.RDPLogOffWhenDisconnecting == DefaultBoolean.Default || Connection.RDP.RDPLogOffWhenDisconnecting == DefaultBoolean.True)
                {
                    LogOffManager.LogOffConnection(Connection, true, this);
                }
            }
            catch (AccessViolationException)
            {
                // access violation when destroying rapidly generated sessions thread race condition. must be avoided.
            }
            catch (InvalidComObjectException)
            {
                // access violation when destroying rapidly generated sessions thread race condition. must be avoided.
            }
            catch (COMException)
            {
            }
        }

        private void DealWithError(int code)
        {
            // Ignored before the first connect result, during a requested disconnect, and after a
            // remote disconnect was already reported.
            if (status == -1) return;

            if (disconnecting)
                return;

            if (userInitiatedDisconnect)
                return;

            var shouldReconnect = false;

            // The native message for the code is fetched first because every branch below displays
            // or logs it.
            var s = Marshal.PtrToStringAuto(Daldevel.Rdp.Native.NativeRdp.GetErrorInfoString(code));

            switch (code)
            {
                // Both codes share the auto-reconnect branch: with auto-reconnect on, the retry
                // and counter-reset timers start and the method returns without disconnecting.
                case 131078:

                case 464367618:
                    if (control.AutoReconnectEnabled)
                    {
                        shouldReconnect = true;
                        control.AttemptingToReconnect = true;
                        autoReconnectTimer.Start();
                        reconnectAttemptCountResetTimer.Start();
                    }
                    else
                        UIService.ShowSilentErrorMessage(s);
                    break;

                case 1:
                case 2:
                case 11:
                case 12:
                    // These codes are treated as the remote host ending the session; the flag
                    // keeps any further errors from this session silent.
                    userInitiatedDisconnect = true;
                    UIService.ShowSilentErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.DisconnectedFromRemoteHost);
                    break;

                default:
                    LogManager.LogSilentError(s);
                    break;
            }

            // Only the auto-reconnect case keeps the session; every other path disconnects, shows
            // the error in the tab and optionally closes the tab.
            if (shouldReconnect)
                return;
            control.Disconnect();

            ShowEmbeddedError(s);

            if (OptionManager.Options.AutoCloseTabOnDisconnect)
                LateClose();
        }

        private void OnResizeTimer(object sender, ElapsedEventArgs args)
        {
            smartReconnectTimer.Enabled = false;
            // The SmartReconnecting flag guards against overlapping resize reconnects and also
            // makes Reconnect skip the log-off.
            if (!control.SmartReconnecting)
            {
                control.SmartReconnecting = true;
                Reconnect();
                control.SmartReconnecting = false;
            }
        }

        private void ReconnectAttemptCountResetTimerElapsed(object sender, ElapsedEventArgs args)
        {
            control.ResetReconnectAttemps();
        }
        #endregion
    }
}
