using Daldevel.RemoteDesktopManager;

namespace Daldevel.NativeSessions
{
    public class RDPConfiguration
    {
        #region Connection
        public string Host { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
        public int ScreenColor { get; set; }
        public int CodecLevel { get; set; }
        public uint KeyboardLayoutID { get; set; }
        public string LoadBalancingInfo { get; set; }
        public string PreConnectionBlob { get; set; }
        #endregion

        #region Security
        public AuthentificationLevel AuthentificationLevel { get; set; }
        public bool UseConsoleMode { get; set; }
        public bool UseNLA { get; set; }
        public bool UseRestrictAdminMode { get; set; }
        public bool UseTLS { get; set; }
        #endregion

        #region Gateway
        public bool GatewayBypassLocal { get; set; }
        public string GatewayDomain { get; set; }
        public string GatewayHostname { get; set; }
        public string GatewayPassword { get; set; }
        public int GatewayPort { get; set; }
        public string GatewayUsername { get; set; }
        #endregion

        #region Display and performance
        public bool AllowDesktopComposition { get; set; }
        public bool AllowFontSmoothing { get; set; }
        public bool DisableFullWindowDrag { get; set; }
        public bool DisableMenuAnims { get; set; }
        public bool DisableThemes { get; set; }
        public bool DisableWallpaper { get; set; }
        public bool EnableBitmapCache { get; set; }
        public bool SmartSizing { get; set; }
        #endregion

        #region Shell
        public string AlternateShell { get; set; }
        public string ShellWorkingDirectory { get; set; }
        public bool UseAlternateShell { get; set; }
        public bool UseSeamlessMode { get; set; }
        #endregion

        #region Redirection
        public bool RedirectAllDrives { get; set; }
        public bool RedirectClipboard { get; set; }
        public string[] RedirectedDrives { get; set; }
        public bool RedirectHardDrives { get; set; }
        public bool RedirectHomeFolder { get; set; }
        public bool RedirectSmartCards { get; set; }
        public bool RedirectSpecificFolders { get; set; }
        public bool SendUnicode { get; set; }
        #endregion
    }
}
