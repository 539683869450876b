namespace Daldevel.RemoteDesktopManager
{
    public enum PasswordComplexityUsage
    {
        Unspecified,
        MasterPasswordOnly,
        ChangePasswordOnly,
        AlwaysUsePasswordTemplate,
        AlwaysUsePasswordTemplateOnly
    }
}
