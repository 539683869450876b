using System;
using System.IO;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests.Managers
{
    public class ConsoleManagerTests
    {
        [Fact]
        public void FilterAndTabPageSwitchesAreHandedToAutoOpen()
        {
            var home = Path.Combine(Path.GetTempPath(), "rdm-console-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            try
            {
                ConsoleManager.Reset();
                var exitCode = ConsoleManager.ProcessArguments(new[] { "/filter:web", "/tabpage:Servers" });

                Assert.Null(exitCode);
                Assert.True(ConsoleManager.ConsoleMode);
                Assert.Equal("web", AutoOpenManager.Filter);
                Assert.Equal("Servers", AutoOpenManager.TabPageText);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
                if (Directory.Exists(home))
                {
                    Directory.Delete(home, true);
                }
            }
        }
    }
}
