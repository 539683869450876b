using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An address that the browser extension takes as the same site as the entry's, with how it is compared.
    /// </summary>
    [Serializable]
    public class EquivalentUrlItem
    {
        #region Properties
        public BrowserExtensionLinkerCompareType CompareType { get; set; }

        public string Url { get; set; }
        #endregion
    }
}
