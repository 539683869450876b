namespace Daldevel.RemoteDesktopManager
{
    public enum OTPCodeSize
    {
        SixDigit,
        EightDigit,
        Default = SixDigit,
        D6 = SixDigit,
        SixDigits = SixDigit,
    }
}
