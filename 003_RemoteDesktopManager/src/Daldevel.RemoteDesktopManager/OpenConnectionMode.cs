namespace Daldevel.RemoteDesktopManager
{
    public enum OpenConnectionMode
    {
        Default,
        Normal,
        Null,
        Embedded,
        External,
        FullScreen,
        NewInstance,
        SecondSession,
        AddToActive,
        EditMode,
        ViewDocument,
        ViewPassword,
        CopyPassword,
        BrowseCredential,
        BrowseHost,
        WebBrowserOpen,
        WebBrowserQuickOpen,
        WebBrowserSingleInstance,
    }
}
