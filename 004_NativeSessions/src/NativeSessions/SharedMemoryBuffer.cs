using System;
using System.IO;
using System.IO.MemoryMappedFiles;

namespace Daldevel.NativeSessions
{
    /// <summary>
    /// A frame buffer in a memory-mapped file under the temporary folder, named by the IPC container's id,
    /// so that a session drawn in another process can be read by the container.
    /// </summary>
    public class SharedMemoryBuffer : IMemoryBuffer
    {
        #region Members
        private readonly MemoryMappedFile file;
        private readonly MemoryMappedViewAccessor view;
        private readonly string path;
        #endregion

        #region Constructor
        private SharedMemoryBuffer(string id, int size)
        {
            this.path = Path.Combine(Path.GetTempPath(), "rdm-" + id + ".buffer");
            this.file = MemoryMappedFile.CreateFromFile(this.path, FileMode.Create, null, size);
            this.view = this.file.CreateViewAccessor(0, size);
            this.Handle = this.view.SafeMemoryMappedViewHandle.DangerousGetHandle();
        }
        #endregion

        #region Properties
        public IntPtr Handle { get; private set; }
        #endregion

        #region Methods
        public static SharedMemoryBuffer NewInstanceCreate(string id, int size)
        {
            if (string.IsNullOrEmpty(id) || size <= 0)
            {
                return null;
            }

            try
            {
                return new SharedMemoryBuffer(id, size);
            }
            catch (IOException)
            {
                return null;
            }
        }

        public void Dispose()
        {
            this.Handle = IntPtr.Zero;
            this.view.Dispose();
            this.file.Dispose();
            File.Delete(this.path);
        }
        #endregion
    }
}
