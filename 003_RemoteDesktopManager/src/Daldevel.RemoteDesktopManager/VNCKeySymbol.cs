namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The keys a VNC session can send for a local modifier key, by their X keysym (CTRL_ALT_DEL stands for the combination).
    /// </summary>
    public enum VNCKeySymbol : uint
    {
        NONE = 0x0,
        ALT = 0xFFE9,
        SHIFT = 0xFFE1,
        CTRL = 0xFFE3,
        START = 0xFFEB,
        BACKSPACE = 0xFF08,
        CONTENTMENU = 0xFF67,
        CTRL_ALT_DEL = 0xFFFFFF,
        DEL = 0xFFFF,
        DOWN = 0xFF54,
        END = 0xFF57,
        ENTER = 0xFF0D,
        ESC = 0xFF1B,
        F1 = 0xFFBE,
        F2 = 0xFFBF,
        F3 = 0xFFC0,
        F4 = 0xFFC1,
        F5 = 0xFFC2,
        F6 = 0xFFC3,
        F7 = 0xFFC4,
        F8 = 0xFFC5,
        F9 = 0xFFC6,
        F10 = 0xFFC7,
        F11 = 0xFFC8,
        F12 = 0xFFC9,
        HOME = 0xFF50,
        INSERT = 0xFF63,
        LEFT = 0xFF51,
        PRINT = 0xFF61,
        RIGHT = 0xFF53,
        SCROLLLOCK = 0xFF14,
        TAB = 0xFF09,
        UP = 0xFF52,
    }
}
