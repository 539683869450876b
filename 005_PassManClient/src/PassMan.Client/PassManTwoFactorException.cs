using System;

namespace PassMan.Client
{
    /// <summary>
    /// The Pleasant Password Server asks for a second factor: the provider it names, then the code in PassManClient.TwoFactorToken.
    /// </summary>
    public class PassManTwoFactorException : Exception
    {
        public PassManTwoFactorException(string provider)
            : base("Two-factor authentication is required: " + provider)
        {
            this.Provider = provider;
        }

        public string Provider { get; }
    }
}
