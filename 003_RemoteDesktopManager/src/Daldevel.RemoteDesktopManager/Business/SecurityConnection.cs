using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The security part of an entry.
    /// </summary>
    [Serializable]
    public class SecurityConnection
    {
        #region Properties
        public SynchronizeDocumentToOfflineMode SynchronizeDocumentToOfflineMode { get; set; } = SynchronizeDocumentToOfflineMode.Inherited;
        #endregion
    }
}
