namespace Daldevel.RemoteDesktopManager.RDMOProxy
{
    /// <summary>
    /// The result of a save to Remote Desktop Manager Online.
    /// </summary>
    public enum SaveResult
    {
        None
    }
}
