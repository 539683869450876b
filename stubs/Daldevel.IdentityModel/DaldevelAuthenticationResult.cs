// Stand-in for the maker's Daldevel.IdentityModel library: the tokens answered by the authority, with the other fields of its answer.
using System.Collections.Generic;

namespace Daldevel.IdentityModel
{
    public class DaldevelAuthenticationResult
    {
        public string AccessToken { get; set; }

        public string IdToken { get; set; }

        public string RefreshToken { get; set; }

        public IDictionary<string, string> Values { get; set; } = new Dictionary<string, string>();
    }
}
