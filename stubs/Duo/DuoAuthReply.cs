// Stand-in for a client of Duo's Auth API: the answer to a request ("OK" with its response, or "FAIL" with a code and a message).
using System.Collections.Generic;

namespace Duo
{
    public class DuoAuthReply
    {
        public int Code { get; set; }

        public string Message { get; set; }

        public Dictionary<string, object> Response { get; set; } = new Dictionary<string, object>();

        public string Stat { get; set; }

        public bool IsOK => this.Stat == "OK";
    }
}
