namespace Daldevel.RemoteDesktopManager
{
    public enum SaveDataRowResult
    {
        None,
        Added,
        Created,
        Updated,
        Error,
        Failure
    }
}
