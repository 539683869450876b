using System.Threading;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Keeps the port knocking sequence that runs, so that the user can end it.
    /// </summary>
    public static class PortKnockManager
    {
        #region Fields
        private static CancellationTokenSource sequence = new CancellationTokenSource();
        #endregion

        #region Methods
        public static void EndSequence()
        {
            Interlocked.Exchange(ref sequence, new CancellationTokenSource()).Cancel();
        }
        #endregion
    }
}
