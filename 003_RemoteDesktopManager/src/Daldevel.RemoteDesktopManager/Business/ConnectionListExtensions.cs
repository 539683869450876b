using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The sub connections of an entry counted as callers written for an array count them.
    /// </summary>
    public static class ConnectionListExtensions
    {
        extension(List<Connection> connections)
        {
            public int Length => connections.Count;
        }
    }
}
