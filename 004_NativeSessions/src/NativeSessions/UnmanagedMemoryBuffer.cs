using System;
using System.Runtime.InteropServices;

namespace Daldevel.NativeSessions
{
    /// <summary>
    /// A frame buffer in the process's own unmanaged memory.
    /// </summary>
    public class UnmanagedMemoryBuffer : IMemoryBuffer
    {
        #region Constructor
        private UnmanagedMemoryBuffer(int size)
        {
            this.Handle = Marshal.AllocHGlobal(size);
        }
        #endregion

        #region Properties
        public IntPtr Handle { get; private set; }
        #endregion

        #region Methods
        public static UnmanagedMemoryBuffer NewInstance(int size)
        {
            return size > 0 ? new UnmanagedMemoryBuffer(size) : null;
        }

        public void Dispose()
        {
            if (this.Handle != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(this.Handle);
                this.Handle = IntPtr.Zero;
            }
        }
        #endregion
    }
}
