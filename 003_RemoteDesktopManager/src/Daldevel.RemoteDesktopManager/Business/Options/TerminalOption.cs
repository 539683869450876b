using System;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// The program's defaults for terminal sessions, used where an entry leaves a setting to the options.
    /// </summary>
    [Serializable]
    public class TerminalOption
    {
        #region Properties
        public DefaultBoolean AlwaysAcceptFingerprint { get; set; }

        public TerminalDisconnectAction DisconnectAction { get; set; }

        public DefaultBoolean ErrorDisplayMode { get; set; }

        public DefaultBoolean InteractiveAuthOnTerminal { get; set; }

        public TerminalLogOverwriteMode LogOverwriteMode { get; set; }

        public DefaultBoolean WarnOnMultilinePaste { get; set; }
        #endregion
    }
}
