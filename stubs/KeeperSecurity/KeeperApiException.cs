// Stand-in for the Keeper Security SDK, which is not served here: the error that the Keeper server answers with.
using System;

namespace KeeperSecurity
{
    public class KeeperApiException : Exception
    {
        public KeeperApiException(string code, string message)
            : base(message)
        {
            this.Code = code;
        }

        public string Code { get; }
    }
}
