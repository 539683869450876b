using System.Runtime.InteropServices;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// One keyboard or mouse event sent to every session at once (the broadcast input of the embedded views).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct INPUT
    {
    }
}
