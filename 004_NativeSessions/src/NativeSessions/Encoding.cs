namespace Daldevel.NativeSessions
{
    /// <summary>
    /// The encoding that a native VNC session asks the server for.
    /// </summary>
    public enum Encoding
    {
    }
}
