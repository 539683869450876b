using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One of the kinds of information that a data entry holds.
    /// </summary>
    [Serializable]
    public class DataEntryConnectionTypeInfo
    {
        public DataEntryConnectionType DataEntryConnectionType { get; set; }

        public string SubConnectionType { get; set; }
    }
}
