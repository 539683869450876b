using System;
using System.Threading;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Runs work on the thread of the GTK main loop.
    /// </summary>
    public static class ThreadService
    {
        #region Methods
        public static void Execute(Action action)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    LogService.LogError(ex);
                }
            });
        }

        /// <summary>
        /// Runs the function on the thread of the GTK main loop, waits for it and gives back its result; when it fails,
        /// the error is logged if asked, and either swallowed (the default of T is given back) or thrown again.
        /// </summary>
        public static T InvokeAndReturn<T>(Func<T> func, bool handleException, bool logException)
        {
            T result = default(T);
            Exception error = null;

            Invoke(() =>
            {
                try
                {
                    result = func();
                }
                catch (Exception exception)
                {
                    error = exception;
                }
            }, true, false);

            if (error != null)
            {
                if (logException)
                {
                    LogService.LogError(error);
                }

                if (!handleException)
                {
                    throw error;
                }
            }

            return result;
        }

        public static void Push(Action action, int delay)
        {
            GLib.Timeout.Add((uint)Math.Max(0, delay), () =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    LogService.LogError(ex);
                }

                return false;
            });
        }

        public static void Invoke(Action action, bool wait, bool handleException)
        {
            Action run = () =>
            {
                try
                {
                    action();
                }
                catch (Exception ex) when (handleException)
                {
                    LogService.LogError(ex);
                }
            };

            // In the main loop, or, when waiting, on the program's first thread (Main's, which runs the main loop) before the loop runs (the start
            // loading the data source): the action runs at once, waiting for the loop there would never end.
            if (GLib.MainContext.Depth > 0 || (wait && Thread.CurrentThread.ManagedThreadId == 1))
            {
                run();
                return;
            }

            if (!wait)
            {
                Gtk.Application.Invoke((sender, e) => run());
                return;
            }

            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                Gtk.Application.Invoke((sender, e) =>
                {
                    try
                    {
                        run();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    finally
                    {
                        done.Set();
                    }
                });

                done.Wait();
                if (error != null)
                {
                    throw error;
                }
            }
        }
        #endregion
    }
}
