namespace RemoteDesktopManager.AddOn
{
    public interface IAddOn
    {
    }
}
