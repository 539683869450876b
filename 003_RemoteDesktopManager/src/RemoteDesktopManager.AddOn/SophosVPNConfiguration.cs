using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// The settings of the Sophos VPN add-on, kept as XML in the entry's add-on properties.
    /// </summary>
    [Serializable]
    public class SophosVPNConfiguration
    {
        #region Properties
        public bool AuthStoreCredentials { get; set; }

        public bool AuthUserPass { get; set; }

        public string OTPConnectionID { get; set; }

        public OpenVPNOTPSource OTPSource { get; set; }

        public OpenVPNTwoFactorAuthenticatorType TwoFactorAuthenticatorType { get; set; }
        #endregion

        #region Methods
        public static SophosVPNConfiguration FromXml(string xml)
        {
            XDocument document = XDocument.Parse(xml);
            XElement element = document.Descendants(nameof(SophosVPNConfiguration)).FirstOrDefault() ?? document.Root;
            using (var reader = element.CreateReader())
            {
                return (SophosVPNConfiguration)new XmlSerializer(typeof(SophosVPNConfiguration)).Deserialize(reader);
            }
        }
        #endregion
    }
}
