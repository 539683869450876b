using System;
using System.Collections.Generic;
using System.Threading;

namespace Core
{
    /// <summary>
    /// Runs a job on a worker thread while the calling (user-interface) thread waits and keeps the interface alive;
    /// the job hands the work that must happen on the interface thread (a dialog) back to it with InvokeAndWait.
    /// </summary>
    public class InvokingTask
    {
        #region Fields
        private readonly Queue<Action> invocations = new Queue<Action>();
        private readonly AutoResetEvent signal = new AutoResetEvent(false);
        private Thread ownerThread;
        #endregion

        #region Methods
        public void InvokeAndWait(Action action)
        {
            if (this.ownerThread == null || Thread.CurrentThread == this.ownerThread)
            {
                action();
                return;
            }

            Exception error = null;
            using (var done = new ManualResetEvent(false))
            {
                lock (this.invocations)
                {
                    this.invocations.Enqueue(() =>
                    {
                        try
                        {
                            action();
                        }
                        catch (Exception e)
                        {
                            error = e;
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                }

                this.signal.Set();
                done.WaitOne();
            }

            if (error != null)
            {
                throw error;
            }
        }

        public T InvokeAndWait<T>(Func<T> function)
        {
            T result = default(T);
            this.InvokeAndWait(() => { result = function(); });
            return result;
        }

        public void RunAndWait(Action action)
        {
            this.ownerThread = Thread.CurrentThread;
            bool finished = false;
            Exception error = null;

            var worker = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    finished = true;
                    this.signal.Set();
                }
            })
            {
                IsBackground = true
            };
            worker.Start();

            while (!Volatile.Read(ref finished))
            {
                this.RunInvocations();

                while (Gtk.Application.EventsPending())
                {
                    Gtk.Application.RunIteration(false);
                }

                this.signal.WaitOne(20);
            }

            this.RunInvocations();
            this.ownerThread = null;

            if (error != null)
            {
                throw error;
            }
        }

        private void RunInvocations()
        {
            while (true)
            {
                Action next;
                lock (this.invocations)
                {
                    if (this.invocations.Count == 0)
                    {
                        return;
                    }

                    next = this.invocations.Dequeue();
                }

                next();
            }
        }
        #endregion
    }
}
