using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The data of a document entry kept apart from the entry, as a private attachment.
    /// </summary>
    [Serializable]
    public class EmbeddedDataInfo
    {
        public byte[] Data { get; set; }
    }
}
