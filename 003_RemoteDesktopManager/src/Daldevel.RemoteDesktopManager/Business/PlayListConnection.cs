using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The play list part of a play list entry: the list of entries that it opens.
    /// </summary>
    [Serializable]
    public class PlayListConnection
    {
        public ConnectionPlayList ConnectionPlayList { get; set; } = new ConnectionPlayList();
    }
}
