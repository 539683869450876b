namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The state of an entry held by a user.
    /// </summary>
    public enum ConnectionStateType
    {
        None,
        CheckedOut,
        LockEdit
    }
}
