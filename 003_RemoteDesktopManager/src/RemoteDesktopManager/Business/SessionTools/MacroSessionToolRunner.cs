/*
 * Runs a typing macro against a session after a delay. Execute starts a MacroExecutionTimer that
 * carries both connections, then returns at once. When the timer elapses, the handler stops it,
 * may show a tray notice, and sends the macro keys through SendKeyService.
 */
using System.Timers;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager.AddOn;
using Timer = System.Timers.Timer;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class MacroSessionToolRunner : BaseSessionToolRunner
    {
        public override ToolExecuteResult Execute(Connection sessionToolConnection, Connection session)
        {
            // With no macro text there is nothing to schedule.
            if (string.IsNullOrEmpty(sessionToolConnection.Events.AfterConnectionTypingMacro))
            {
                return null;
            }

            var executeTimer = new MacroExecutionTimer(session, sessionToolConnection);
            executeTimer.Elapsed += ExecuteTimer_Elapsed;
            // Half a second plus the initial delay in seconds: a delay of 3 gives 3500 ms.
            executeTimer.Interval = 500 + sessionToolConnection.Events.AfterConnectionTypingMacroInitialDelay * 1000;
            executeTimer.Start();
            return null;
        }

        private void ExecuteTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            var timer = (sender as Timer);
            // System.Timers.Timer repeats by default, so stopping it first makes the macro run
            // once; this handler runs on a thread-pool thread.
            timer.Stop();

            var executeTimer = (timer as MacroExecutionTimer);
            if (executeTimer == null)
            {
                return;
            }

            if (executeTimer.Session != null && !OptionService.DisableExecuteTypingMacroBalloon)
            {
                string notification = string.Format(MsgResources.ExecutingMacroForX, executeTimer.Session.NameFormatted);
                TrayNotifierManager.ShowStatusToolTip(ApplicationService.ApplicationName, notification, ImageResources.RibbonExecuteMacroLarge);
            }
            // Password variables may be expanded only if the security policy allows sending
            // passwords and the session, when present, permits password variables.
            SendKeyService.Send(executeTimer.SessionToolConnection.Events.AfterConnectionTypingMacro,
                executeTimer.SessionToolConnection.Events.AfterConnectionTypingMacroDelayValue, executeTimer.SessionToolConnection.Events.AfterConnectionTypingMacroCommandDelayValue, 
                executeTimer.Session,(executeTimer.Session == null || executeTimer.Session.AllowPasswordVariable) 
                && SecurityManager.AllowSendKeyPassword);
        }

        /// <summary>
        /// Timer subclass that carries the session and the tool connection to the Elapsed handler,
        /// which receives only the timer as sender.
        /// </summary>
        private class MacroExecutionTimer : Timer
        {
            private readonly Connection session;
            private readonly Connection sessionToolConnection;

            public MacroExecutionTimer(Connection session, Connection sessionToolConnection)
            {
                this.session = session;
                this.sessionToolConnection = sessionToolConnection;
            }

            public Connection Session
            {
                get { return session; }
            }

            public Connection SessionToolConnection
            {
                get { return sessionToolConnection; }
            }
        }
    }
}
