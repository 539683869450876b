using System;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class ConnectionMetaInformation
    {
        public string Company { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// When the entry expires, if it does.
        /// </summary>
        public DateTime? Expiration { get; set; }

        public string FirstName { get; set; }

        [XmlIgnore]
        public bool HasContact => !string.IsNullOrEmpty(this.FirstName) || !string.IsNullOrEmpty(this.LastName) || !string.IsNullOrEmpty(this.Company) || !string.IsNullOrEmpty(this.Email);

        public string LastName { get; set; }

        [XmlIgnore]
        public string NameLabel
        {
            get
            {
                var fullName = string.Join(" ", new[] { this.FirstName, this.LastName }.Where(part => !string.IsNullOrEmpty(part)));
                if (!string.IsNullOrEmpty(fullName))
                {
                    return fullName;
                }

                return !string.IsNullOrEmpty(this.Company) ? this.Company : this.Email;
            }
        }

        public string AssociatedEmail { get; set; }

        public string Domain { get; set; }

        public RecoveryCodeItem[] OTPRecoveryCodes { get; set; }

        public string UPN { get; set; }

        public string Address { get; set; }

        public string BirthdayDateTimeString { get; set; }

        public string Cell { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public string CredentialDomain { get; set; }

        public string CredentialPassword { get; set; }

        public string CredentialUserName { get; set; }

        public string CustomerNumber { get; set; }

        public string CustomerNumberLabel { get; set; }

        public string Fax { get; set; }

        public Gender Gender { get; set; }

        public string MiddleName { get; set; }

        public string Notes { get; set; }

        public string Phone { get; set; }

        public string Prefix { get; set; }

        public DateTime? PurchaseDate { get; set; }

        public string SerialNumber { get; set; }

        public string ServiceTag { get; set; }

        public string Skype { get; set; }

        public string State { get; set; }

        public string SupportServiceLevel { get; set; }

        public string Title { get; set; }

        public string Vendor { get; set; }

        public string VendorLinkID { get; set; }

        public VendorMode VendorMode { get; set; }

        public DateTime? Warranty { get; set; }

        public string Website { get; set; }

        public string WorkPhone { get; set; }

        public string ZipCode { get; set; }

        /// <summary>
        /// Keeps the credentials of the contact.
        /// </summary>
        public void FromContactCredentialInfo(global::RemoteDesktopManager.AddOn.CredentialInfo credentialInfo)
        {
            this.CredentialUserName = credentialInfo?.UserName;
            this.CredentialDomain = credentialInfo?.Domain;
            this.CredentialPassword = credentialInfo?.Password;
        }

        /// <summary>
        /// The credentials of the contact.
        /// </summary>
        public global::RemoteDesktopManager.AddOn.CredentialInfo ToContactCredentialInfo()
        {
            return new global::RemoteDesktopManager.AddOn.CredentialInfo
            {
                UserName = this.CredentialUserName,
                Domain = this.CredentialDomain,
                Password = this.CredentialPassword
            };
        }

        /// <summary>
        /// The passwords that the entry had, the latest first.
        /// </summary>
        public PasswordHistory[] PasswordHistory { get; set; }

        public DefaultBoolean AllowMultipleConnections { get; set; } = DefaultBoolean.Default;

        public string ConnectionSubType { get; set; }

        public int ContactType { get; set; }

        public string ContactLinkID { get; set; }

        public ContactMode ContactMode { get; set; }

        public string Keywords { get; set; } = string.Empty;
    }
}
