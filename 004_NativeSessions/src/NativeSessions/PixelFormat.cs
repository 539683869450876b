namespace Daldevel.NativeSessions
{
    /// <summary>
    /// The layout of a display's pixels, as the native session library reports it.
    /// </summary>
    public enum PixelFormat : int
    {
    }
}
