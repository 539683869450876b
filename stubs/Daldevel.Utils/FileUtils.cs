// Stand-in for FileUtils of the maker's Daldevel.Utils library, which can't be had here: the members that the code calls.
using System.IO;

namespace Daldevel.Utils
{
    public static class FileUtils
    {
        #region Methods
        public static string Combine(params string[] paths)
        {
            return Path.Combine(paths);
        }

        public static string GetExtension(string fileName)
        {
            return string.IsNullOrEmpty(fileName) ? string.Empty : Path.GetExtension(fileName);
        }

        public static long GetFileSize(string fileName)
        {
            return !string.IsNullOrEmpty(fileName) && File.Exists(fileName) ? new FileInfo(fileName).Length : 0L;
        }

        public static byte[] ReadAllBytes(string fileName)
        {
            return File.ReadAllBytes(fileName);
        }

        public static string ReadAllText(string fileName)
        {
            return File.ReadAllText(fileName);
        }
        #endregion

        public static string GetDirectoryName(string fileName)
        {
            return string.IsNullOrEmpty(fileName) ? string.Empty : System.IO.Path.GetDirectoryName(fileName);
        }
    }
}
