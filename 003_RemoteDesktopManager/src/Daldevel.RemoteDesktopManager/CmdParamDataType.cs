namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// What a parameter of a command line entry holds: plain text, or a value that must be resolved first.
    /// </summary>
    public enum CmdParamDataType
    {
        PlainText
    }
}
