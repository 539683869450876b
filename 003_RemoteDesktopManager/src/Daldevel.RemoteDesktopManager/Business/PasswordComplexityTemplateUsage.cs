namespace Daldevel.RemoteDesktopManager.Business
{
    public enum PasswordComplexityTemplateUsage
    {
        None,
        PasswordTemplate,
        CustomRequirements
    }
}
