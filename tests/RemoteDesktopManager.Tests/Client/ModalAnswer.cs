using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RemoteDesktopManager.Tests.Client
{
    /// <summary>
    /// Answers the modal windows that the code under test runs itself (their Run() turns a nested main loop) while <c>run</c>
    /// runs: each answer drives, once and in turn, the first visible window of its type; any other dialog (a message), any
    /// dialog still open after five seconds and one whose answer failed get Cancel, so that a test never waits on a dialog;
    /// the failure is thrown once run returns.
    /// </summary>
    internal static class ModalAnswer
    {
        public static void Answering<T>(Action<T> answer, Action run) where T : Gtk.Dialog
        {
            Answering(run, Answer(answer));
        }

        public static void Answering<T1, T2>(Action<T1> first, Action<T2> second, Action run) where T1 : Gtk.Dialog where T2 : Gtk.Dialog
        {
            Answering(run, Answer(first), Answer(second));
        }

        public static void Answering<T1, T2, T3>(Action<T1> first, Action<T2> second, Action<T3> third, Action run) where T1 : Gtk.Dialog where T2 : Gtk.Dialog where T3 : Gtk.Dialog
        {
            Answering(run, Answer(first), Answer(second), Answer(third));
        }

        private static Func<Gtk.Dialog, bool> Answer<T>(Action<T> answer) where T : Gtk.Dialog
        {
            return dialog =>
            {
                if (!(dialog is T window))
                {
                    return false;
                }

                answer(window);
                return true;
            };
        }

        private static void Answering(Action run, params Func<Gtk.Dialog, bool>[] answers)
        {
            var running = true;
            var answered = new HashSet<Gtk.Dialog>();
            Exception error = null;
            var ticks = 0;
            GLib.Timeout.Add(50, () =>
            {
                if (!running || ++ticks > 200)
                {
                    return false;
                }

                foreach (var dialog in Gtk.Window.ListToplevels().OfType<Gtk.Dialog>().Where(d => d.Visible))
                {
                    if (answered.Contains(dialog) && ticks <= 100)
                    {
                        continue;
                    }

                    try
                    {
                        if (!answered.Contains(dialog) && answered.Count < answers.Length && answers[answered.Count](dialog))
                        {
                            answered.Add(dialog);
                            continue;
                        }
                    }
                    catch (Exception exception)
                    {
                        error = error ?? exception;
                    }

                    dialog.Respond(Gtk.ResponseType.Cancel);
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

            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>
        /// The private field of the target, declared by its class or by one of its base classes.
        /// </summary>
        public static TField Field<TField>(object target, string name)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                {
                    return (TField)field.GetValue(target);
                }
            }

            throw new MissingFieldException(target.GetType().Name, name);
        }

        public static void Call(object target, string handler)
        {
            target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { null, EventArgs.Empty });
        }
    }
}
