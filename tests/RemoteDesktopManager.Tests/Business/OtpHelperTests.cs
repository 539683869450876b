using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Xunit;

namespace RemoteDesktopManager.Tests.Business
{
    public class OtpHelperTests
    {
        [Fact]
        public void TheCodeOfABase32KeyIsTheRfc4226CodeOfItsTimeWindow()
        {
            // RFC 4226 secret "12345678901234567890"; a time step of int.MaxValue seconds keeps the counter at 0 until 2038.
            var result = OtpHelper.Generate("GEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQ", int.MaxValue, OTPHashAlgorithm.SHA1, OTPCodeSize.SixDigit, "alice", "RDM");

            Assert.Equal(OTPResultStatus.Success, result.Status);
            Assert.Equal("755224", result.Code);
            Assert.InRange(result.RemainingSeconds, 1, int.MaxValue);
        }
    }
}
