// Stand-in for the maker's Daldevel.Protocols library, which can't be had here: what the user decides about the SSH server's key.
namespace Daldevel.Protocols
{
    public enum SshServerAuthenticationResponse
    {
        AcceptForSession,
        AllowAndRegister,
        AllowOnce,
        Cancel
    }
}
