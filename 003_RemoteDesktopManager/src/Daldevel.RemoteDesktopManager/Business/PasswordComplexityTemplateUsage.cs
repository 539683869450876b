namespace Daldevel.RemoteDesktopManager.Business
{
    public enum PasswordComplexityTemplateUsage
    {
        None,
        PasswordTemplate,
        CustomRequirements,
        Template,
        Custom,
        Strong8char,
        EnterpriseTemplate,
        NISTTemplate
    }
}
