namespace Daldevel.RemoteDesktopManager.Business
{
    public interface IWebConnection
    {
        string OTPAccount { get; }

        string OTPApplication { get; }

        OTPCodeSize OTPCodeSize { get; }

        string OTPCredentialId { get; }

        OTPHashAlgorithm OTPHashAlgorithm { get; }

        string OTPKey { get; }

        string OTPPrivateVaultSearchString { get; }

        int OTPTimeStep { get; }
    }
}
