using System;

namespace Daldevel.RemoteDesktopManager.Proxies.Rpc.Models
{
    /// <summary>
    /// Thrown when the server can't be reached during a sign-in and the user may go on offline instead.
    /// </summary>
    [Serializable]
    public class TryGoOfflineException : Exception
    {
        public TryGoOfflineException()
        {
        }

        public TryGoOfflineException(string message) : base(message)
        {
        }

        public TryGoOfflineException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
