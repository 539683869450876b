// Stand-in for the Keeper Security SDK, which is not served here: the type that the code names.
namespace KeeperSecurity.Authentication
{
    public interface ITwoFactorChannelInfo
    {
    }
}
