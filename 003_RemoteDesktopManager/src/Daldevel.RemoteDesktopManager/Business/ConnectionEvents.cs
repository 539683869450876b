namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConnectionEvents
    {
        public string AfterConnectionTypingMacro { get; set; }

        public int AfterConnectionTypingMacroCommandDelayValue { get; set; }

        public int AfterConnectionTypingMacroDelayValue { get; set; }

        public int AfterConnectionTypingMacroInitialDelay { get; set; }

        public string BeforeConnectionPassCode { get; set; }

        public string BeforeConnectionPromptMessage { get; set; }
    }
}
