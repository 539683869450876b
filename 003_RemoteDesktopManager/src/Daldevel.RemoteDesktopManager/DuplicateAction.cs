namespace Daldevel.RemoteDesktopManager
{
    public enum DuplicateAction
    {
        Add,
        AddAll,
        Cancel,
        Ignore,
        Overwrite,
        OverwriteAll,
    }
}
