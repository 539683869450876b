using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DataEntryConnection
    {
        public DataEntryAlarmValue[] Alarms { get; set; }

        public string BankAccountAddress { get; set; }

        public string BankAccountNumber { get; set; }

        public string BankAccountOwner { get; set; }

        public string BankAccountType { get; set; }

        public string BankBranch { get; set; }

        public string BankContact { get; set; }

        public string BankName { get; set; }

        public string BankPhone { get; set; }

        public string BankPin { get; set; }

        public string BankRoutingNumber { get; set; }

        public string BankSWIFT { get; set; }

        /// <summary>
        /// The data entry's types as an array: the same list as ConnectionTypes, kept once.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public DataEntryConnectionTypeInfo[] ConnectionTypeInfos
        {
            get => this.ConnectionTypes.ToArray();
            set => this.ConnectionTypes = new List<DataEntryConnectionTypeInfo>(value ?? new DataEntryConnectionTypeInfo[0]);
        }

        public List<DataEntryConnectionTypeInfo> ConnectionTypes { get; set; } = new List<DataEntryConnectionTypeInfo>();

        public SecureNoteType SecureNoteType { get; set; }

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

        public string CredentialDynamicValue { get; set; }

        public string PersonalConnectionID { get; set; }

        public WebBrowserApplication BrowserApplication { get; set; }

        public BrowserExtensionLinkerCompareType BrowserExtensionLinkerCompareTypeWeb { get; set; }

        public string CredentialConnectionGroup { get; set; }

        public string CredentialConnectionID { get; set; }

        public string CredentialDynamicDescription { get; set; }

        public WebCustomAutoFillHtmlItem[] CustomAutoFillHtmlItems { get; set; }

        public string Email { get; set; }

        public string EmailIMAPPassword { get; set; }

        public string EmailPOP3Password { get; set; }

        public string EmailSMTPPassword { get; set; }

        public string Host { get; set; }

        public bool PasswordForAdministrator { get; set; }

        public bool PrivateSession { get; set; }

        public string PrivateVaultSearchString { get; set; }

        public string SoftwareSerial { get; set; }

        public string Url { get; set; }

        public WebBrowserApplication WebBrowserApplication { get; set; }

        public WebSecurityQuestion[] WebSecurityQuestions { get; set; }

        public EquivalentUrlItem[] EquivalentUrlItems { get; set; }

        public string WebFormIdHtmlElementName { get; set; }

        public string WebRegularExpression { get; set; }

        public bool WebClearCache { get; set; }

        public string WebDomainHtmlElementName { get; set; }

        public bool WebEnableWebBrowserExtension { get; set; }

        public string WebOTPHtmlElementName { get; set; }

        public bool WebPasswordForAdministrator { get; set; }

        public string WebPasswordHtmlElementName { get; set; }

        public string WebSubmitHtmlElementName { get; set; }

        public bool WebUrlUseRegularExpression { get; set; }

        public string WebUsernameHtmlElementName { get; set; }

        public string WifiBaseStationPassword { get; set; }

        public string WifiWirelessNetworkPassword { get; set; }

        public DataEntryConnectionType CommonConnectionType()
        {
            return this.ConnectionTypes.Count > 0 ? this.ConnectionTypes[0].DataEntryConnectionType : default(DataEntryConnectionType);
        }

        public string CommonConnectionSubType()
        {
            return this.ConnectionTypes.Count > 0 ? this.ConnectionTypes[0].SubConnectionType ?? string.Empty : string.Empty;
        }
    }
}
