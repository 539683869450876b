using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Tasks;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The background tasks of the program, given each heartbeat of the started program.
    /// </summary>
    public static class TaskService
    {
        #region Fields
        private static Task[] tasks;
        #endregion

        #region Properties
        public static Task[] Tasks => tasks ?? (tasks = new Task[] { new RefreshExternalCredentialsTask() });
        #endregion

        #region Methods
        /// <summary>
        /// Gives the heartbeat to each task; a task's failure is logged silently, so that the others still run.
        /// </summary>
        public static void HeartBeat()
        {
            var context = new HeartBeatContext();
            foreach (var task in Tasks)
            {
                try
                {
                    task.OnHeartBeat(context);
                }
                catch (Exception e)
                {
                    LogManager.LogSilentError(e, true);
                }
            }
        }
        #endregion
    }
}
