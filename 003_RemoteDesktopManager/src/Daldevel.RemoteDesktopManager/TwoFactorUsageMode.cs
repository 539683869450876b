namespace Daldevel.RemoteDesktopManager
{
    public enum TwoFactorUsageMode
    {
        Login,
        UserLogin,
        OnlyServerMfaProvider,
        ConnectionDataSource,
        ServerView
    }
}
