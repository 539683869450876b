/*
 * Mirrors a native display record with Pack = 1, so no padding is inserted and the field order and
 * sizes must match the native layout exactly.
 */
using System.Runtime.InteropServices;

namespace Daldevel.NativeSessions
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Display2
    {
        public double backingScaleFactor;
        public double displayScaleFactor;

        public uint displayId;

        public short displayTop;
        public short displayLeft;
        public short displayBottom;
        public short displayRight;

        public short backingTop;
        public short backingLeft;
        public short backingBottom;
        public short backingRight;

        public uint displayFlags;

        public PixelFormat pixelFormat;

        /// <summary>
        /// Size comes from the backing rectangle; for example, left 0 and right 2560 give a width
        /// of 2560.
        /// </summary>
        public int Width => backingRight - backingLeft;
        public int Height => backingBottom - backingTop;

        public bool IsPrimary => (displayFlags & 0x01) != 0;
    }
}
