using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// The settings of the Open VPN add-on, kept as XML in the entry's add-on properties.
    /// </summary>
    [Serializable]
    public class OpenVPNConfiguration
    {
        #region Properties
        public bool AuthStoreCredentials { get; set; }

        public bool AuthUserPass { get; set; }

        public string OTPConnectionID { get; set; }

        public OpenVPNOTPSource OTPSource { get; set; }

        public OpenVPNTwoFactorAuthenticatorType TwoFactorAuthenticatorType { get; set; }
        #endregion

        #region Methods
        public static OpenVPNConfiguration FromXml(string xml)
        {
            XDocument document = XDocument.Parse(xml);
            XElement element = document.Descendants(nameof(OpenVPNConfiguration)).FirstOrDefault() ?? document.Root;
            using (var reader = element.CreateReader())
            {
                return (OpenVPNConfiguration)new XmlSerializer(typeof(OpenVPNConfiguration)).Deserialize(reader);
            }
        }
        #endregion
    }
}
