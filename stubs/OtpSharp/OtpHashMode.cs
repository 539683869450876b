// Stand-in for OtpSharp, which can't be had here: the hash modes that one-time passwords are computed with.
namespace OtpSharp
{
    public enum OtpHashMode
    {
        Sha1,
        Sha256,
        Sha512,
    }
}
