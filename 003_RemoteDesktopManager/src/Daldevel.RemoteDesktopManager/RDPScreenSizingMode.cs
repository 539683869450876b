namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How an RDP session fits its view: at the remote screen's size, scaled, or reconnected at the view's size.
    /// </summary>
    public enum RDPScreenSizingMode
    {
        AutoSize,
        SmartSizing,
        SmartResize
    }
}
