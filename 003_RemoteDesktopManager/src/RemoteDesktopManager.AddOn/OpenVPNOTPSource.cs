namespace RemoteDesktopManager.AddOn
{
    public enum OpenVPNOTPSource
    {
        Prompt,
        Credential,
    }
}
