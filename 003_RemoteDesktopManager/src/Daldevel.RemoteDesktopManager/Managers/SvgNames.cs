namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The names of the SVG images of the program.
    /// </summary>
    public static class SvgNames
    {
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
    }
}
