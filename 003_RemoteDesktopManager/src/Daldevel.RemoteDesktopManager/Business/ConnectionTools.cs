using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ConnectionTools
    {
        public string CredentialConnectionID { get; set; }

        public string IntelAMTCredentialConnectionID { get; set; }

        public string IntelAMTKVMCredentialConnectionID { get; set; }

        public ToolCredentials ILOCredentials { get; set; } = new ToolCredentials();

        public ToolCredentials SpiceworksCredentials { get; set; } = new ToolCredentials();

        public SessionToolConnectionType ConnectionType { get; set; }

        public bool KeepTemplateHost { get; set; }

        public string TemplateID { get; set; }

        public string PersonalConnectionID { get; set; }

        public string ConnectionSubType { get; set; }
    }
}
