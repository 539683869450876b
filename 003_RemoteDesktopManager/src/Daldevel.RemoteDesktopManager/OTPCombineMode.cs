namespace Daldevel.RemoteDesktopManager
{
    public enum OTPCombineMode
    {
        UseConnectionSetting,
        Inherit,
        OTPTrue,
        AsPreviouslyConfigured,
        JIT,
        ISC,
    }
}
