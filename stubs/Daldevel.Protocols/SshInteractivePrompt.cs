// Stand-in for the maker's Daldevel.Protocols library, which can't be had here: one question of an SSH keyboard-interactive sign-in and its answer.
namespace Daldevel.Protocols
{
    public class SshInteractivePrompt
    {
        #region Properties
        public string Response { get; set; }

        public string Text { get; set; }
        #endregion
    }
}
