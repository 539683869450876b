using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The shortcut part of an entry: the ID of the entry it points to.
    /// </summary>
    [Serializable]
    public class ShortcutConnection
    {
        #region Properties
        public string SourceID { get; set; }
        #endregion
    }
}
