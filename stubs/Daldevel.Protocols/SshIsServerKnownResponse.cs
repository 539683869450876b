// Stand-in for the maker's Daldevel.Protocols library, which can't be had here: whether the SSH server's key is the one registered for it.
namespace Daldevel.Protocols
{
    public enum SshIsServerKnownResponse
    {
        Ok,
        Unknown,
        Warning_KeyMismatch
    }
}
