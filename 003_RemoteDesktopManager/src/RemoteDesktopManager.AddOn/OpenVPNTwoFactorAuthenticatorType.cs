namespace RemoteDesktopManager.AddOn
{
    public enum OpenVPNTwoFactorAuthenticatorType
    {
        None,
        OTPQRCode,
    }
}
