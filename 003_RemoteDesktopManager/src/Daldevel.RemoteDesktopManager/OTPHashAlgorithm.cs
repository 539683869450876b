namespace Daldevel.RemoteDesktopManager
{
    public enum OTPHashAlgorithm
    {
        SHA1,
        SHA256,
        SHA512,
        Default = SHA1,
    }
}
