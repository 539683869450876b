using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A web resource read if it changed since a date: its bytes when it did.
    /// </summary>
    public class ModifiedSinceResponse
    {
        public byte[] Bytes { get; set; }

        public DateTime LastModifiedUtc { get; set; }

        public bool Modified { get; set; }
    }
}
