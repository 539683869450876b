using System;
using System.Threading;

namespace Client.Views.Management.User
{
    /// <summary>
    /// While alive, a batch of user saves is under way: the commands that a failed save would offer are held back.
    /// </summary>
    public sealed class UserSaveFailedCommandsDisabler : IDisposable
    {
        #region Fields
        private static int activeCount;

        private bool disposed;
        #endregion

        #region Constructors
        public UserSaveFailedCommandsDisabler()
        {
            Interlocked.Increment(ref activeCount);
        }
        #endregion

        #region Properties
        public static bool IsActive => activeCount > 0;
        #endregion

        #region Methods
        public void Dispose()
        {
            if (!this.disposed)
            {
                this.disposed = true;
                Interlocked.Decrement(ref activeCount);
            }
        }
        #endregion
    }
}
