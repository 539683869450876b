namespace Daldevel.RemoteDesktopManager
{
    public enum OTPCodeSize
    {
        SixDigit,
        EightDigit,
    }
}
