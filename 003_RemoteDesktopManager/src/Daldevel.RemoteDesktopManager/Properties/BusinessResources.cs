namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// The English text of the business classes.
    /// </summary>
    public static class BusinessResources
    {
        public static string ConnectionType_ADConsole => "Active Directory Console";
        public static string ConnectionType_SSHShell => "SSH Shell";
        public static string ReportType_PasswordAnalyzer => "Password Analyzer";
        public static string ReportType_SharedConnectionLog => "Shared Entry Log";
        public static string ReportType_SQLPermission => "SQL Permission";
        public static string ReportType_UserActivity => "User Activity";
        public static string ReportType_VPNEntryUsage => "VPN Entry Usage";
        public static string VPNApplication_Apple => "Apple VPN";
        public static string VPNApplication_Cisco => "Cisco AnyConnect";
        public static string VPNApplication_Custom => "Custom VPN";
        public static string VPNApplication_DaldevelGateway => "Daldevel Gateway";
        public static string VPNApplication_ExistingProxyTunnel => "Existing Proxy Tunnel";
        public static string VPNApplication_ExistingSession => "Existing Session";
        public static string VPNApplication_Gateway => "Existing Gateway";
        public static string VPNApplication_JumpHost => "Jump Host";
        public static string VPNApplication_Microsoft => "Microsoft VPN";
        public static string VPNApplication_ProxyTunnel => "Proxy Tunnel";
        public static string VPNApplication_SonicWall => "SonicWall SSL VPN";
        public static string VPNApplication_SSH => "Existing SSH Tunnel";
        public static string VPNApplication_SSHNative => "SSH Tunnel";
        public static string VPNApplication_VPNLink => "VPN Link";
        public static string VPNApplication_WaykBastion => "Wayk Bastion";
        public static string SecurityRoleRight_Execute => "Execute";
        public static string DataEntryConnectionType_EmailAccount => "Email Account";
        public static string LogMessage_SyncAddedConnectionX => "Synchronizer: added entry {0}";
        public static string LogMessage_SyncDeletedConnectionX => "Synchronizer: deleted entry {0}";
        public static string LogMessage_SyncExpiredConnectionX => "Synchronizer: expired entry {0}";
        public static string LogMessage_SyncMovedConnectionXToY => "Synchronizer: moved entry {0} to {1}";
        public static string LogMessage_SyncUpdatedConnectionX => "Synchronizer: updated entry {0}";
        public static string ConnectionLogMessage_ConnectionViewed => "Entry viewed";
        public static string CredentialResolverConnectionType_SOLROTIA => "SOLROTIA";
        public static string DefaultBoolean_False => "False";
        public static string SolrotiaNameFilteringMode_Contains => "Contains";
        public static string CredentialResolverConnectionType_KasperskyPasswordManager => "Kaspersky Password Manager";
        public static string CredentialResolverConnectionType_KeeperEnterprise => "Keeper Enterprise";
        public static string ConnectionType_Contact => "Contact";
        public static string ConnectionType_Credential => "Credential";
        public static string ConnectionType_DataEntry => "Data Entry";
        public static string ConnectionType_Document => "Document";
        public static string ConnectionType_Group => "Folder";
        public static string ConnectionType_Session => "Session";
        public static string ConnectionType_SessionTool => "Session Tool";
        public static string ConnectionType_Sync => "Synchronizer";
        public static string ConnectionType_VPN => "VPN";
        public static string DataSourceType_Hub => "Daldevel Hub Business";
        public static string TwoFactorAuthenticationType_GoogleAuthenticator => "Google Authenticator";
        public static string TwoFactorAuthenticationType_Radius => "RADIUS";
        public static string TwoFactorAuthenticationType_Yubikey => "YubiKey";
        public static string LogMessage_EmailCreatedForX => "E-mail created for {0}";
        public static string SecurityRoleOverride_Allowed => "Allowed";
        public static string SecurityRoleOverride_Default => "Default";
        public static string SecurityRoleOverride_Disallowed => "Disallowed";
        public static string SecurityRoleOverride_Inherited => "Inherited";
        public static string Title_Dr => "Dr.";
        public static string Title_Miss => "Miss";
        public static string Title_Mr => "Mr.";
        public static string Title_Mrs => "Mrs.";
        public static string Title_Ms => "Ms.";
        public static string ConnectionType_Root => "Root";
        public static string SecurityRoleOverride_DataSource => "Data Source";
        public static string ConnectionType_Putty => "PuTTY";
    }
}
