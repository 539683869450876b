using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ConnectionRoot
    {
        public int DataVersion { get; set; }
    }
}
