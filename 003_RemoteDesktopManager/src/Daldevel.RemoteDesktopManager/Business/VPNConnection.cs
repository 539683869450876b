using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class VPNConnection
    {
        public string VPNLinkMacID { get; set; }

        public string VPNLinkWindowsID { get; set; }

        public AddOnConnection AddOn { get; set; } = new AddOnConnection();

        public VPNApplication Application { get; set; }

        public string ApplicationSubType { get; set; }

        public string CiscoPassword { get; set; }

        public string CiscoUserName { get; set; }

        public string Domain { get; set; }

        public string Name { get; set; }

        public string Password { get; set; }

        public string SonicPassword { get; set; }

        public string SonicUserName { get; set; }

        public bool UseDynamicPort { get; set; }

        public bool UseUnifiedVPN { get; set; }

        public string UserName { get; set; }

        public VPNCloseMode CloseMode { get; set; }

        public string ExistingSessionID { get; set; }

        public VPNMode Mode { get; set; }

        public string VPNCredentialConnectionID { get; set; }

        public bool ForceAllowMultipleConnections { get; set; }

        public DefaultBoolean ForceLocalhostWithDynamicPort { get; set; }

        public bool OverrideParent { get; set; }

        public bool OverrideVisibility { get; set; }

        public bool UseOverSecureGateway { get; set; }

        public bool UsePrivateLinkedSession { get; set; }

        public DefaultBoolean Visibility { get; set; }

        public string WaykBastionID { get; set; }

        /// <summary>
        /// The name that the messages give the VPN: its own name, or else its application.
        /// </summary>
        public string VPNName => string.IsNullOrEmpty(this.Name) ? this.Application.ToString() : this.Name;

        public VPNConnection Clone()
        {
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(VPNConnection));
            using (var stream = new System.IO.MemoryStream())
            {
                serializer.Serialize(stream, this);
                stream.Position = 0;
                return (VPNConnection)serializer.Deserialize(stream);
            }
        }

        public string CredentialDynamicValue { get; set; }

        public string PersonalConnectionID { get; set; }
    }
}
