using System;
using System.IO;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests.Managers
{
    public class FileManagerTests
    {
        [Fact]
        public void EachDataSourceGetsItsOwnFolderUnderTheUsersDataFolder()
        {
            var home = Path.Combine(Path.GetTempPath(), "rdm-files-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            try
            {
                var first = FileManager.GetDataSourceDirectory(new SQLiteConnectionDataSource());
                var second = FileManager.GetDataSourceDirectory(new SQLiteConnectionDataSource());

                Assert.StartsWith(FileManager.LocalApplicationDirectory, first);
                Assert.StartsWith(home, first);
                Assert.NotEqual(first, second);
                Assert.True(Directory.Exists(first));
                Assert.Equal("a_b_c", FileManager.ReplaceInvalidChars("a/b\0c"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
                if (Directory.Exists(home))
                {
                    Directory.Delete(home, true);
                }
            }
        }
    }
}
