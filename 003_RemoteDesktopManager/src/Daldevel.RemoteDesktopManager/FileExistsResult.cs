namespace Daldevel.RemoteDesktopManager
{
    public enum FileExistsResult
    {
        Overwrite,
        Rename,
        Skip,
        Cancel
    }
}
