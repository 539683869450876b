using System;

namespace PassMan.Client
{
    /// <summary>
    /// The Pleasant Password Server refused the user name and password.
    /// </summary>
    public class PassManAuthException : Exception
    {
        public PassManAuthException(string message)
            : base(message)
        {
        }
    }
}
