using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests.Managers
{
    [Collection("DataSource")]
    public class OptionManagerTests
    {
        [Fact]
        public void OptionsAndDataSourcesSavedAreLoadedBack()
        {
            var home = Path.Combine(Path.GetTempPath(), "rdm-options-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
            try
            {
                OptionManager.LoadOptions();
                var dataSource = DataSourceManager.GetDefaultDataSource();
                OptionManager.Options.AutoLockOnMinimize = true;
                OptionManager.OptionExtension.MainWindowWidth = 1234;
                OptionManager.SaveOptions();
                OptionManager.SaveOptionExtension();
                OptionManager.SaveOptionsSensitive();

                OptionManager.LoadDefaultOption();
                Assert.False(OptionManager.Options.AutoLockOnMinimize);
                OptionManager.LoadOptions();

                Assert.True(OptionManager.Options.AutoLockOnMinimize);
                Assert.Equal(1234, OptionManager.OptionExtension.MainWindowWidth);
                var reloaded = Assert.IsType<SQLiteConnectionDataSource>(OptionManager.OptionSensitive.DataSources.Single());
                Assert.Equal(dataSource.ID, reloaded.ID);
                Assert.Equal(Path.Combine(home, "data", "RemoteDesktopManager", "Connections.db"), reloaded.Database);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
                if (Directory.Exists(home))
                {
                    Directory.Delete(home, true);
                }
            }
        }
    }
}
