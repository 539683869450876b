namespace RemoteDesktopManager.AddOn
{
    public class ToolExecuteResult
    {
    }
}
