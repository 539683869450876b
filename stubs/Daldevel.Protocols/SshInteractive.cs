// Stand-in for the maker's Daldevel.Protocols library, which can't be had here: the questions of an SSH keyboard-interactive sign-in, each answered by the user.
using System.Collections.Generic;

namespace Daldevel.Protocols
{
    public class SshInteractive
    {
        #region Properties
        public List<SshInteractivePrompt> Prompts { get; } = new List<SshInteractivePrompt>();
        #endregion
    }
}
