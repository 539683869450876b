using System;

namespace Daldevel.RemoteDesktopManager.Business.Attachments
{
    /// <summary>
    /// The data of a document kept with its entry in the offline cache.
    /// </summary>
    [Serializable]
    public class OfflineEmbeddedDataInfo
    {
        #region Properties
        public byte[] Data { get; set; }

        public bool IsEmptyBytes { get; set; }
        #endregion
    }
}
