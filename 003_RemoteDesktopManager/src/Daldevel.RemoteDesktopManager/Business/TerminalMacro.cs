using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A command typed into a terminal session after it connects: the keys to type, what it is for, and the delay before the next one.
    /// </summary>
    [Serializable]
    public class TerminalMacro
    {
        #region Constructors
        public TerminalMacro()
        {
        }

        public TerminalMacro(string macro, string description, int delay)
        {
            this.Macro = macro;
            this.Description = description;
            this.Delay = delay;
        }
        #endregion

        #region Properties
        public int Delay { get; set; }

        public string Description { get; set; }

        public string Macro { get; set; }
        #endregion
    }
}
