namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How the host of an entry is reached.
    /// </summary>
    public enum AlternateHostMode
    {
        Default,
        Console
    }
}
