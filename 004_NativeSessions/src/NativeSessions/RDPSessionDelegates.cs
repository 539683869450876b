using System;

namespace Daldevel.NativeSessions
{
    public delegate bool OnAuthentication(ref string username, ref string password, ref string domain);

    public delegate void OnDisconnectionCompleted();

    public delegate void OnNewCursor(uint id, IntPtr data, int x, int y, int width, int height, int hotX, int hotY);

    public delegate IntPtr OnFreeCursor(uint id);

    public delegate void OnSetCursor(uint id);

    public delegate void OnDefaultCursor();

    public delegate void RegionUpdated(int x, int y, int width, int height);

    public delegate void DesktopSizeChanged(int width, int height);

    public delegate void ServerClipboardChanged(string text);

    public delegate void ErrorCodeReceived(int code);
}
