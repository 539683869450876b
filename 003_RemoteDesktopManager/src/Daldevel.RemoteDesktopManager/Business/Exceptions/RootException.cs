using System;

namespace Daldevel.RemoteDesktopManager.Business.Exceptions
{
    /// <summary>
    /// The root entry of a data source is missing or can't be made.
    /// </summary>
    [Serializable]
    public class RootException : Exception
    {
        public RootException(string message) : base(message)
        {
        }
    }
}
