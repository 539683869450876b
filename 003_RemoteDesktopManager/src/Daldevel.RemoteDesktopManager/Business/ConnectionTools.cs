using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ConnectionTools
    {
        public SessionToolConnectionType ConnectionType { get; set; }

        public bool KeepTemplateHost { get; set; }

        public string TemplateID { get; set; }
    }
}
