namespace RemoteDesktopManager.AddOn
{
    public class ImportItem
    {
    }
}
