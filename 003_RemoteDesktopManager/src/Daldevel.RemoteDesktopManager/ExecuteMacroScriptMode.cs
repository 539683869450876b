namespace Daldevel.RemoteDesktopManager
{
    public enum ExecuteMacroScriptMode
    {
        Default,
    }
}
