using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DataEntryConnection
    {
        public List<DataEntryConnectionTypeInfo> ConnectionTypes { get; set; } = new List<DataEntryConnectionTypeInfo>();

        public OTPCodeSize WebOTPCodeSize { get; set; }

        public string WebOTPCredentialId { get; set; }

        public OTPHashAlgorithm WebOTPHashAlgorithm { get; set; }

        public string WebOTPKey { get; set; }

        public string WebOTPPrivateVaultSearchString { get; set; }

        public int WebOTPTimeStep { get; set; } = 30;

        public string Domain { get; set; }

        public string Password { get; set; }

        public string UserName { get; set; }

        public string WebDomain { get; set; }

        public string WebPassword { get; set; }

        public string WebUserName { get; set; }

        public bool HasType(DataEntryConnectionType dataEntryConnectionType)
        {
            return this.ConnectionTypes.Any(info => info.DataEntryConnectionType == dataEntryConnectionType);
        }
    }
}
