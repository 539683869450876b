namespace Daldevel.RemoteDesktopManager
{
    public enum ARDSessionSelectRequestType
    {
        AskOtherUserLogin,
        ShareDisplay,
        VirtualDisplay,
    }
}
