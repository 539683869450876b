namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The names of the SVG images of the program.
    /// </summary>
    public static class SvgNames
    {
        public const string Host = "Host";
        public const string Hub = "Hub";
        public const string ActiveDirectoryConsole = "ActiveDirectoryConsole";
        public const string AppleVPN = "AppleVPN";
        public const string Cisco = "Cisco";
        public const string CustomVPN = "CustomVPN";
        public const string DaldevelGateway = "DaldevelGateway";
        public const string Error = "Error";
        public const string Existing = "Existing";
        public const string Gateway = "Gateway";
        public const string Jump = "Jump";
        public const string MicrosoftVPN = "MicrosoftVPN";
        public const string ProxyTunnel = "ProxyTunnel";
        public const string SonicWall = "SonicWall";
        public const string Ssh = "Ssh";
        public const string WaykDen = "WaykDen";
        public const string PasswordAnalyser = "PasswordAnalyser";
        public const string Report = "Report";
        public const string SharedLog = "SharedLog";
        public const string SQLPermission = "SQLPermission";
        public const string VPN = "VPN";
        public const string Advanced = "Advanced";
        public const string Asset = "Asset";
        public const string CustomField = "CustomField";
        public const string Description = "Description";
        public const string Events = "Events";
        public const string General = "General";
        public const string Home = "Home";
        public const string Log = "Log";
        public const string OTP = "OTP";
        public const string Options = "Options";
        public const string PasswordManagement = "PasswordManagement";
        public const string SecurityPermissions = "SecurityPermissions";
        public const string SecuritySettings = "SecuritySettings";
        public const string SessionRecording = "SessionRecording";
        public const string SubConnection = "SubConnection";
        public const string UserInterface = "UserInterface";
        public const string WakeOnLan = "WakeOnLan";
        public const string Accept = "Accept";
        public const string Certificates = "Certificates";
        public const string CheckIn = "CheckIn";
        public const string CheckOut = "CheckOut";
        public const string Delete = "Delete";
        public const string Expired = "Expired";
        public const string Expiring = "Expiring";
        public const string PrivilegedAccount = "PrivilegedAccount";
        public const string Root = "Root";
        public const string TemporaryAccess = "TemporaryAccess";
        public const string Vault = "Vault";

        public const string PowerShell = "PowerShell";

        public const string SOLROTIA = "SOLROTIA";
    }
}
