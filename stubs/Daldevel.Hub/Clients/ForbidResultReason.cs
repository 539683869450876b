// Stand-in for the maker's Daldevel.Hub client library: why the Hub refused a login (0: no known reason).
namespace Daldevel.Hub.Clients
{
    public enum ForbidResultReason
    {
        Totp = 1,
        UserDisabled = 2,
        InvitationPending = 3,
        SetupNeeded = 4,
        BlockedIp = 5
    }
}
