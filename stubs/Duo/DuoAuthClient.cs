// Stand-in for a client of Duo's Auth API (a sign-in service that can't be reached here): every request is answered as an unauthenticated one is, refused.
using System.Collections.Generic;

namespace Duo
{
    public class DuoAuthClient
    {
        public DuoAuthClient(string integrationKey, string secretKey, string apiHostname)
        {
            this.IntegrationKey = integrationKey;
            this.SecretKey = secretKey;
            this.ApiHostname = apiHostname;
        }

        public string ApiHostname { get; }

        public string IntegrationKey { get; }

        public string SecretKey { get; }

        public DuoAuthReply Request(string method, string path, IDictionary<string, string> parameters)
        {
            return new DuoAuthReply
            {
                Stat = "FAIL",
                Code = 40101,
                Message = "Missing request credentials"
            };
        }
    }
}
