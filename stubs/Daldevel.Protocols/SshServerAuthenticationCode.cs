// Stand-in for the maker's Daldevel.Protocols library, which can't be had here: why the SSH server's key needs the user's decision.
namespace Daldevel.Protocols
{
    public enum SshServerAuthenticationCode
    {
        ServerUnknown,
        KeyMismatch
    }
}
