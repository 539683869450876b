using System;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// What the windows remember between runs, kept apart from the options.
    /// </summary>
    [Serializable]
    public class OptionExtension
    {
        public MruList LastClosePromptMru { get; set; } = new MruList();

        public MruList LastOpenPromptMru { get; set; } = new MruList();
    }
}
