namespace Daldevel.RemoteDesktopManager.Business.Results
{
    /// <summary>
    /// An entry read again from its data source.
    /// </summary>
    public class RefreshConnectionResult
    {
        public Connection Connection { get; set; }

        public bool HasRefreshed { get; set; }
    }
}
