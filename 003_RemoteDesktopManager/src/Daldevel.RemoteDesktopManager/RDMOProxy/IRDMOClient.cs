namespace Daldevel.RemoteDesktopManager.RDMOProxy
{
    /// <summary>
    /// A web client of Remote Desktop Manager Online for a cloud data source, signed in as a user.
    /// </summary>
    public interface IRDMOClient
    {
        string Email { get; }
    }
}
