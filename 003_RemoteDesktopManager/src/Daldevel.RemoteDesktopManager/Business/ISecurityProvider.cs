namespace Daldevel.RemoteDesktopManager.Business
{
    public interface ISecurityProvider
    {
        string Name { get; }

        /// <summary>
        /// Decrypts data of an entry of the data source that this provider encrypted.
        /// </summary>
        string Decrypt(DataSources.BaseConnectionDataSource dataSource, System.Guid connectionID, string data);
    }
}
