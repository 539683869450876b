namespace RemoteDesktopManager.AddOn
{
    public interface ISession
    {
    }
}
