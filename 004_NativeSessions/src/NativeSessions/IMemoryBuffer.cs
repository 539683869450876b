using System;

namespace Daldevel.NativeSessions
{
    /// <summary>
    /// A block of memory that a native session draws the remote screen into.
    /// </summary>
    public interface IMemoryBuffer : IDisposable
    {
        IntPtr Handle { get; }
    }
}
