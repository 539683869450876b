using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The VNC and Apple Remote Desktop settings of an entry.
    /// </summary>
    [Serializable]
    public class VNCConnection
    {
        #region Properties
        public VNCKeySymbol AltKeySymbol { get; set; }

        public ARDSessionSelectRequestType ARDSessionSelectRequestType { get; set; }

        public VNCAuthentificationType AuthentificationType { get; set; }

        public VNCKeySymbol CtrlKeySymbol { get; set; }

        public int CustomCompressionLevel { get; set; }

        public bool DisableClipboard { get; set; }

        public bool EmulateThreeButton { get; set; }

        public string Host { get; set; }

        public int JPEGCompressionLevel { get; set; }

        public VNCCursorMode MouseCursorMode { get; set; }

        public string MsDomain { get; set; }

        public string MsPassword { get; set; }

        public string MsUser { get; set; }

        public string Password { get; set; }

        public int Port { get; set; } = 5900;

        public VNCEncoding PreferredEncoding { get; set; }

        public string ProxyHost { get; set; }

        public bool RequestSharedSession { get; set; }

        public bool Scaled { get; set; }

        public VNCColorDepth ScreenColorDepth { get; set; }

        public int SelectDisplayIndex { get; set; }

        public VNCSelectDisplayMode SelectDisplayMode { get; set; }

        public VNCKeySymbol ShiftKeySymbol { get; set; }

        public bool SwapMouseButtons { get; set; }

        public bool TrackMouseMovement { get; set; }

        public bool ViewOnly { get; set; }

        public VNCKeySymbol WindowskeySymbol { get; set; }
        #endregion
    }
}
