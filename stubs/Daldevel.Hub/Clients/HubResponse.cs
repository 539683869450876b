// Stand-in for the maker's Daldevel.Hub client library: the status and headers of a Hub answer without content.
using System.Collections.Generic;

namespace Daldevel.Hub.Clients
{
    public class HubResponse
    {
        public HubResponse(int statusCode, IReadOnlyDictionary<string, IEnumerable<string>> headers)
        {
            this.StatusCode = statusCode;
            this.Headers = headers;
        }

        public int StatusCode { get; private set; }

        public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; private set; }
    }
}
