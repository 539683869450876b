using System;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ThreadManager
    {
        #region Methods
        /// <summary>
        /// Runs the action on a background thread.
        /// </summary>
        public static void Execute(Action action)
        {
            ThreadService.Execute(action);
        }

        /// <summary>
        /// Runs the function on the thread of the GTK main loop and gives back its result.
        /// </summary>
        public static T InvokeAndReturn<T>(Func<T> func, bool handleException, bool logException)
        {
            return ThreadService.InvokeAndReturn(func, handleException, logException);
        }

        public static void Invoke(Action action)
        {
            ThreadService.Invoke(action, true, true);
        }

        public static void Invoke(Action action, bool handleException)
        {
            ThreadService.Invoke(action, true, handleException);
        }

        public static void Invoke(Action action, bool wait, bool handleException)
        {
            ThreadService.Invoke(action, wait, handleException);
        }

        /// <summary>
        /// Runs the action on the thread of the GTK main loop once the delay (in milliseconds) has passed.
        /// </summary>
        public static void Push(Action action, int delay)
        {
            ThreadService.Push(action, delay);
        }
        #endregion
    }
}
