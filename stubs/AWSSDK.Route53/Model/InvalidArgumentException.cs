// Stand-in for the AWS SDK (Amazon Route 53), which is not served here: the exception that the Secret Server readers throw for an invalid URL.
using System;

namespace Amazon.Route53.Model
{
    public class InvalidArgumentException : Exception
    {
        public InvalidArgumentException(string message)
            : base(message)
        {
        }
    }
}
