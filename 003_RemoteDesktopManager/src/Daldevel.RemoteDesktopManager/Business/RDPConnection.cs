using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The RDP settings of an entry.
    /// </summary>
    [Serializable]
    public class RDPConnection
    {
        public string GatewayCredentialDynamicValue { get; set; }

        public string GatewayPersonalConnectionID { get; set; }

        public string GatewayHostname { get; set; }

        public CredentialInheritedMode GatewayCredentialInheritedMode { get; set; }

        public RDPGatewayUsageMethod GatewayUsageMethod { get; set; }

        public DefaultBoolean RDPLogOffWhenDisconnecting { get; set; }
    }
}
