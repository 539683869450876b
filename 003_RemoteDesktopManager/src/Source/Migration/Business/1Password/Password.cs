/*
 * Represents one exported password entry for XML deserialization, mapping the Title element to
 * Name and the Password element to PasswordString. The password text becomes a SecureString as
 * soon as it is set, and PasswordString always reads back as null.
 */
using System;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class Password
    {
        public int AccountTypeID { get; set; }
        public bool AllowExport { get; set; }
        public string Description { get; set; }
        public string ExpiryDate { get; set; }
        public string GenericField1 { get; set; }
        public string GenericField10 { get; set; }
        public string GenericField2 { get; set; }
        public string GenericField3 { get; set; }
        public string GenericField4 { get; set; }
        public string GenericField5 { get; set; }
        public string GenericField6 { get; set; }
        public string GenericField7 { get; set; }
        public string GenericField8 { get; set; }
        public string GenericField9 { get; set; }
        [XmlElement("Title")]
        public string Name { get; set; }
        public string Notes { get; set; }
        public int PasswordID { get; set; }
        [XmlElement("Password")]
        public string PasswordString
        {
            // I'm adding a "dummy" get accessor here in order for the Xml Serializer to detect the property.
            get { return null; }
            set
            {
                // The conversion happens only in this setter, so SecurePassword is filled only
                // when the serializer or a caller assigns PasswordString. SecurePassword itself is
                // skipped by the XML serializer.
                SecurePassword = value.ToSecureString();
            }
        }
        [XmlIgnore]
        public System.Security.SecureString SecurePassword { get; private set; }
        public string URL { get; set; }
        public string Username { get; set; }
    }
}
