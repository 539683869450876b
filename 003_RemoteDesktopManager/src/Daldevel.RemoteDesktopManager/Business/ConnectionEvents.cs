namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConnectionEvents
    {
        public string AfterConnectionTypingMacro { get; set; }

        public int AfterConnectionTypingMacroCommandDelayValue { get; set; }

        public int AfterConnectionTypingMacroDelayValue { get; set; }

        public int AfterConnectionTypingMacroInitialDelay { get; set; }

        public int AfterDisconnectionPortKnockInterval { get; set; }

        public InternetProtocol AfterDisconnectionPortKnockProtocol { get; set; }

        public int[] AfterDisconnectionPortKnocks { get; set; }

        public int AfterDisconnectionPortKnockVerboseLevel { get; set; }

        public string BeforeConnectionPassCode { get; set; }

        public int BeforeConnectionPortKnockInterval { get; set; }

        public InternetProtocol BeforeConnectionPortKnockProtocol { get; set; }

        public int[] BeforeConnectionPortKnocks { get; set; }

        public int BeforeConnectionPortKnockVerboseLevel { get; set; }

        public string BeforeConnectionPromptMessage { get; set; }

        public bool CloseCommentIsRequired { get; set; }

        public bool CloseCommentPrompt { get; set; }

        public bool OpenCommentIsRequired { get; set; }

        public bool OpenCommentPrompt { get; set; }

        public bool WarnIfAlreadyOpened { get; set; }

        public ConnectionEvents Clone()
        {
            return (ConnectionEvents)this.MemberwiseClone();
        }
    }
}
