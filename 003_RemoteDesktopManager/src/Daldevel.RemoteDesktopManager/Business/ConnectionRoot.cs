using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ConnectionRoot : RootConnection
    {
        public string Password { get; set; }

        public string UserName { get; set; }

        public int DataVersion { get; set; }

        public ConnectionHandbookStyleSheet[] HandbookStyleSheets { get; set; } = new ConnectionHandbookStyleSheet[0];
    }
}
