// Stand-in for the maker's Daldevel.Protocols library, which can't be had here: a jump host that an SSH session goes through.
namespace Daldevel.Protocols
{
    public class SshJump
    {
        #region Properties
        public string Host { get; set; }

        public string KeyData { get; set; }

        public int Port { get; set; }

        public string UserName { get; set; }
        #endregion
    }
}
