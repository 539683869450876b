namespace Core
{
    public interface ISelectBeyondTrustSafePasswordResult
    {
        Daldevel.RemoteDesktopManager.Business.BeyondTrustPasswordSafeConsoleAccount Account { get; set; }

        bool Canceled { get; set; }
    }
}
