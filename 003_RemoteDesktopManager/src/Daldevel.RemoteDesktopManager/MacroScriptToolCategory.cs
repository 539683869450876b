namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A category of the macro, script and tool entry types offered when an entry is added.
    /// </summary>
    public enum MacroScriptToolCategory
    {
        Default,
    }
}
