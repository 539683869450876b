using Daldevel.Hub.Clients;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// A data source that handles the errors answered by the Hub.
    /// </summary>
    public interface IHubApiExceptionHandler
    {
        void HandleApiException(ApiException e);
    }
}
