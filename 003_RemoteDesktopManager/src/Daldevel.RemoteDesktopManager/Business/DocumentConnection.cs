using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The document part of an entry: where its data is kept and its size.
    /// </summary>
    [Serializable]
    public class DocumentConnection
    {
        #region Properties
        public string ConnectionSubType { get; set; }

        public DocumentDataMode DocumentDataMode { get; set; }

        public long Size { get; set; }
        #endregion
    }
}
