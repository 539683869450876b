using System;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// What the windows remember between runs, kept apart from the options.
    /// </summary>
    [Serializable]
    public class OptionExtension
    {
        public string[] ExpandedGroups { get; set; } = new string[0];

        public int MainWindowHeight { get; set; }

        public int MainWindowWidth { get; set; }

        public MruList LastClosePromptMru { get; set; } = new MruList();

        public MruList LastOpenPromptMru { get; set; } = new MruList();

        public bool FrmSelectTemplateUseCredentialsFromTemplate { get; set; }

        public string HttpBrowserLinkerApplicationKey { get; set; }

        /// <summary>
        /// The ID of the data source open at the last run, opened again at the start.
        /// </summary>
        public string LastDataSourceID { get; set; }
    }
}
