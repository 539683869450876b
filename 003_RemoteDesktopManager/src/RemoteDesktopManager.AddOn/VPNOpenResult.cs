namespace RemoteDesktopManager.AddOn
{
    public class VPNOpenResult
    {
    }
}
