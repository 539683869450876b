using System;

namespace Daldevel.RemoteDesktopManager.AddOn.Controls
{
    /// <summary>
    /// Marks a stretch of work during which the user waits: while one is alive, <see cref="IsWaiting"/> is true.
    /// </summary>
    public sealed class WaitCursor : IDisposable
    {
        #region Fields
        private static int count;

        private bool disposed;
        #endregion

        #region Constructors
        public WaitCursor()
        {
            System.Threading.Interlocked.Increment(ref count);
        }
        #endregion

        #region Properties
        public static bool IsWaiting => count > 0;
        #endregion

        #region Methods
        public void Dispose()
        {
            if (this.disposed)
            {
                return;
            }

            this.disposed = true;
            System.Threading.Interlocked.Decrement(ref count);
        }
        #endregion
    }
}
