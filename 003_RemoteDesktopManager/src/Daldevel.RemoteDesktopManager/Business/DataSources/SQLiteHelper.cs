using System;
using System.IO;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Facts about SQLite database files.
    /// </summary>
    public static class SQLiteHelper
    {
        #region Constants
        private static readonly string[] NetworkFileSystems = { "nfs", "nfs4", "cifs", "smbfs", "smb3", "sshfs", "fuse.sshfs", "davfs", "afs", "9p" };
        #endregion

        #region Methods
        /// <summary>
        /// Whether the file is on a network share: a UNC path, or a mount of a network file system (from /proc/mounts).
        /// </summary>
        public static bool IsNetworkDrive(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            if (path.StartsWith(@"\\", StringComparison.Ordinal) || path.StartsWith("//", StringComparison.Ordinal))
            {
                return true;
            }

            const string mountsFile = "/proc/mounts";
            if (!File.Exists(mountsFile))
            {
                return false;
            }

            string fullPath = Path.GetFullPath(path);
            var mount = File.ReadAllLines(mountsFile)
                .Select(line => line.Split(' '))
                .Where(parts => parts.Length > 2 && fullPath.StartsWith(parts[1].Replace("\\040", " "), StringComparison.Ordinal))
                .OrderByDescending(parts => parts[1].Length)
                .FirstOrDefault();

            return mount != null && NetworkFileSystems.Contains(mount[2]);
        }
        #endregion
    }
}
