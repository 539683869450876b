namespace Daldevel.RemoteDesktopManager.Business
{
    public enum SOLROTIAMethod
    {
        Default,
        NameFiltering,
        Regex,
        PromptSearch,
    }
}
