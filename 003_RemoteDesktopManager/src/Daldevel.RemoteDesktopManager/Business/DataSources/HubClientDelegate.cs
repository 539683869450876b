using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Puts the bearer token of the Hub data source on each Hub request, and refreshes it once when the Hub answers Unauthorized.
    /// </summary>
    public class HubClientDelegate : DelegatingHandler
    {
        #region Fields
        private readonly HubWebAuthentication webAuthentication;
        #endregion

        #region Constructors
        public HubClientDelegate(HubWebAuthentication webAuthentication)
        {
            this.webAuthentication = webAuthentication;
            this.InnerHandler = new HttpClientHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
            };
        }
        #endregion

        #region Methods
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            this.SetAuthenticationHeaderValue(request);

            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

            if (response.StatusCode != HttpStatusCode.Unauthorized)
            {
                return response;
            }

            this.webAuthentication.RefreshBearerTokenWithoutBrowserWindow();
            this.SetAuthenticationHeaderValue(request);

            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }

        private void SetAuthenticationHeaderValue(HttpRequestMessage request)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", this.webAuthentication.BearerToken);
        }
        #endregion
    }
}
