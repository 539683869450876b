// Stand-in for the PasswordManagerAccess library (Common): the error that a vault reader raises when the service refuses the sign-in or the request.
using System;

namespace PasswordManagerAccess.Common
{
    public class BaseException : Exception
    {
        public BaseException(string message)
            : base(message)
        {
        }
    }
}
