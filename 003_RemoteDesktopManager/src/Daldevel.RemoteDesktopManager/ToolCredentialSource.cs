namespace Daldevel.RemoteDesktopManager
{
    public enum ToolCredentialSource
    {
        None,
    }
}
