// Stand-in for OtpSharp, which can't be had here: a time-based one-time password, computed by the served Otp.NET package.
namespace OtpSharp
{
    public class Totp
    {
        #region Fields
        private readonly OtpNet.Totp totp;
        #endregion

        #region Constructors
        public Totp(byte[] secretKey, int step, OtpHashMode mode, int totpSize)
        {
            this.totp = new OtpNet.Totp(secretKey, step, ToOtpNetMode(mode), totpSize);
        }
        #endregion

        #region Methods
        public string ComputeTotp()
        {
            return this.totp.ComputeTotp();
        }

        public int RemainingSeconds()
        {
            return this.totp.RemainingSeconds();
        }

        private static OtpNet.OtpHashMode ToOtpNetMode(OtpHashMode mode)
        {
            switch (mode)
            {
                case OtpHashMode.Sha256:
                    return OtpNet.OtpHashMode.Sha256;
                case OtpHashMode.Sha512:
                    return OtpNet.OtpHashMode.Sha512;
                default:
                    return OtpNet.OtpHashMode.Sha1;
            }
        }
        #endregion
    }
}
