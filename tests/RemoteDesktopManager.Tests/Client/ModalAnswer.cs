using System;
using System.Linq;
using System.Reflection;

namespace RemoteDesktopManager.Tests.Client
{
    /// <summary>
    /// Answers a modal window that the code under test runs itself (its Run() turns a nested main loop) while <c>run</c>
    /// runs: when a visible window of type T comes up, <c>answer</c> drives it once; any other dialog (a message) and any
    /// dialog still open after five seconds gets Cancel, so that a test never waits on a dialog.
    /// </summary>
    internal static class ModalAnswer
    {
        public static void Answering<T>(Action<T> answer, Action run) where T : Gtk.Dialog
        {
            var running = true;
            var answered = false;
            var ticks = 0;
            GLib.Timeout.Add(50, () =>
            {
                if (!running || ++ticks > 200)
                {
                    return false;
                }

                foreach (var dialog in Gtk.Window.ListToplevels().OfType<Gtk.Dialog>().Where(d => d.Visible))
                {
                    if (!answered && dialog is T window)
                    {
                        answered = true;
                        answer(window);
                    }
                    else if (!(dialog is T) || ticks > 100)
                    {
                        dialog.Respond(Gtk.ResponseType.Cancel);
                    }
                }

                return true;
            });

            try
            {
                run();
            }
            finally
            {
                running = false;
            }
        }

        public static TField Field<TField>(object target, string name)
        {
            return (TField)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        public static void Call(object target, string handler)
        {
            target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { null, EventArgs.Empty });
        }
    }
}
