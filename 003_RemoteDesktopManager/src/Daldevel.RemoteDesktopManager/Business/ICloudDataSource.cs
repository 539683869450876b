namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A data source kept by an online service that signs in with a Daldevel account.
    /// </summary>
    public interface ICloudDataSource
    {
        bool RequiresCloudAuthentication { get; }

        bool UseDefaultDaldevelOnlineCredentials { get; set; }
    }
}
