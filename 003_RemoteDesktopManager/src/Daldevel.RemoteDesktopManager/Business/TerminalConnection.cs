using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The terminal (SSH, Telnet) settings of an entry.
    /// </summary>
    [Serializable]
    public class TerminalConnection
    {
        public int AfterConnectMacroDelay { get; set; }

        public bool AfterConnectMacroEnterAfterCommand { get; set; }

        public string[] AfterConnectMacros { get; set; } = new string[0];

        public TerminalMacro[] AfterConnectTerminalMacros { get; set; } = new TerminalMacro[0];

        public string[] AfterConnectMacrosMore { get; set; }

        public TerminalAlgorithmSupportMode AlgorithmSupportMode { get; set; }

        public bool AllowAgentForwarding { get; set; }

        public bool AlwaysAcceptFingerprint { get; set; }

        public DefaultBoolean AlwaysAcceptFingerprintDefaultBoolean { get; set; }

        public bool AlwaysAskForPassword { get; set; }

        public TerminalAutoWrap AutoWrap { get; set; }

        public TerminalBackspaceKeyMode BackspaceKeyMode { get; set; }

        public bool CloseOnDisconnect { get; set; }

        public int Columns { get; set; }

        public TerminalCursorBlink CursorBlink { get; set; }

        public TerminalCursorKeyMode CursorKeyMode { get; set; }

        public TerminalCursorType CursorType { get; set; }

        public DefaultBoolean DisableKeypadMode { get; set; }

        public TerminalDisconnectAction DisconnectAction { get; set; }

        public string Domain { get; set; }

        public string DoubleClickDelimiters { get; set; }

        public bool EnableLogging { get; set; }

        public bool EnableTCPKeepalives { get; set; }

        public TerminalEncoding Encoding { get; set; }

        public DefaultBoolean ErrorDisplayMode { get; set; }

        public string ExpectedPasswordPrompt { get; set; }

        public string ExpectedUserPrompt { get; set; }

        public bool ForceNonDestructiveBackspace { get; set; }

        public TerminalFunctionKeysMode FunctionKeysMode { get; set; }

        public bool GssApiAuthentication { get; set; }

        public bool GssApiCredentialDelegation { get; set; }

        public bool HideOnConnect { get; set; }

        public TerminalHomeEndKeyMode HomeEndKeyMode { get; set; }

        public string Host { get; set; }

        public int HostPort { get; set; }

        public DefaultBoolean IgnoreSubstituteCharacter { get; set; }

        public bool ImplicitCRinLF { get; set; }

        public bool ImplicitLFinCR { get; set; }

        public DefaultBoolean InteractiveAuthOnTerminal { get; set; }

        public InternetProtocol InternetProtocol { get; set; }

        public TerminalKeypadMode KeypadMode { get; set; }

        public string LinkedProxyID { get; set; }

        public TerminalLocalEcho LocalEcho { get; set; }

        public bool LocallyManagedTCPKeepalive { get; set; }

        public string LogFilename { get; set; }

        public TerminalLogMode LogMode { get; set; }

        public TerminalLogOverwriteMode LogOverwriteMode { get; set; }

        public string LogPath { get; set; }

        public string PublicKeyValue { get; set; }

        public TerminalLogPathType LogPathType { get; set; }

        public int MaxScrollbackLines { get; set; }

        public TerminalMinimumDiffieHellmanKeySizeMode MinimumDiffieHellmanKeySizeMode { get; set; }

        public int MinimumDiffieHellmanKeySizeValue { get; set; }

        public bool NoShell { get; set; }

        public string OverrideTerminalName { get; set; }

        public string Password { get; set; }

        public int PasswordDelay { get; set; }

        public string PingCharacter { get; set; }

        public PortForward[] PortForwards { get; set; } = new PortForward[0];

        public string PrivateKeyData { get; set; }

        public string PrivateKeyFileName { get; set; }

        public string PrivateKeyPassPhrase { get; set; }

        public bool PrivateKeyPromptForPassPhrase { get; set; }

        public PrivateKeyType PrivateKeyType { get; set; }

        public string ProxyCredentialConnectionID { get; set; }

        public TelnetTerminalDnsLookupType ProxyDnsLookupType { get; set; }

        public string ProxyExcludedHosts { get; set; }

        public string ProxyHost { get; set; }

        public int ProxyHostPort { get; set; }

        public bool ProxyLocalHostConnections { get; set; }

        public ProxyMode ProxyMode { get; set; }

        public string ProxyPassword { get; set; }

        public bool ProxyPromptForPassword { get; set; }

        public string ProxyTelnetCommand { get; set; }

        public TelnetTerminalProxyType ProxyType { get; set; }

        public bool ProxyUseCredentialRepository { get; set; }

        public string ProxyUsername { get; set; }

        public int ReconnectDelay { get; set; }

        public DefaultBoolean ResetScrollOnDisplay { get; set; }

        public int Rows { get; set; }

        public bool SendTelnetNewLine { get; set; }

        public bool ShowLogs { get; set; }

        public bool SilentMode { get; set; }

        public bool SkipEnvironmentVariableSetup { get; set; }

        public SmartCardCertificateMethod SmartcardCertificateMethod { get; set; }

        public string SmartcardPin { get; set; }

        public string SshAlgorithmCipherList { get; set; }

        public string SshAlgorithmHostKeyList { get; set; }

        public string SshAlgorithmKexList { get; set; }

        public string SshAlgorithmMacList { get; set; }

        public string SSHGatewayCredentialConnectionGroup { get; set; }

        public string SSHGatewayCredentialConnectionID { get; set; }

        public string SSHGatewayCredentialDynamicDescription { get; set; }

        public string SSHGatewayCredentialDynamicValue { get; set; }

        public ToolCredentialSource SSHGatewayCredentialSource { get; set; }

        public string SSHGatewayHost { get; set; }

        public string SSHGatewayPassword { get; set; }

        public int SSHGatewayPort { get; set; }

        public string SSHGatewayPrivateKeyConnectionID { get; set; }

        public string SSHGatewayPrivateKeyData { get; set; }

        public string SSHGatewayPrivateKeyFileName { get; set; }

        public string SSHGatewayPrivateKeyPassPhrase { get; set; }

        public bool SSHGatewayPrivateKeyPromptForPassPhrase { get; set; }

        public PrivateKeyType SSHGatewayPrivateKeyType { get; set; }

        public string SSHGatewayPrivateVaultString { get; set; }

        public string SSHGatewayPublicKeyComment { get; set; }

        public string SSHGatewayPublicKeyValue { get; set; }

        public SSHGateway[] SSHGateways { get; set; }

        public string SSHGatewayUsername { get; set; }

        public int TCPKeepaliveInterval { get; set; }

        public TerminalSize TerminalSize { get; set; }

        public bool TryAgent { get; set; }

        public string Username { get; set; }

        public bool UseSmartcard { get; set; }

        public bool UseSSHGateway { get; set; }

        public int VerboseLevel { get; set; }

        public TerminalConnection Clone()
        {
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(TerminalConnection));
            using (var stream = new System.IO.MemoryStream())
            {
                serializer.Serialize(stream, this);
                stream.Position = 0;
                return (TerminalConnection)serializer.Deserialize(stream);
            }
        }

        public void SetPrivateKey(DataPrivateKey privateKey)
        {
            if (privateKey == null)
            {
                return;
            }

            this.PrivateKeyType = privateKey.Type;
            this.PrivateKeyData = privateKey.Data;
            this.PrivateKeyFileName = privateKey.FileName;
            this.PrivateKeyPassPhrase = privateKey.PassPhrase;
            this.PrivateKeyPromptForPassPhrase = privateKey.PromptForPassPhrase;
        }
    }
}
