using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class BaseConnectionOverride
    {
        public Guid ConnectionID { get; set; }

        public string CredentialConnectionGroup { get; set; }

        public string CredentialConnectionID { get; set; }

        public string CredentialDynamicDescription { get; set; }

        public string CredentialDynamicValue { get; set; }

        public CredentialsConnection Credentials { get; set; }

        public Connection CredentialsConnection { get; set; }

        public string PamCredentialId { get; set; }

        public string PamCredentialName { get; set; }

        public string PersonalCredentialConnectionID { get; set; }
    }
}
