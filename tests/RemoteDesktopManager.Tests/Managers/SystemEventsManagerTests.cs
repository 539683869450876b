using System;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests.Managers
{
    public class SystemEventsManagerTests
    {
        [Fact]
        public void KeepsTheLastTimeOffsetOfEachKey()
        {
            var server = Guid.NewGuid();

            Assert.Null(SystemEventsManager.GetTimeOffset(server));

            SystemEventsManager.SetTimeOffset(server, TimeSpan.FromMinutes(3));
            SystemEventsManager.SetTimeOffset(server, TimeSpan.FromMinutes(-2));

            Assert.Equal(TimeSpan.FromMinutes(-2), SystemEventsManager.GetTimeOffset(server));
            Assert.Null(SystemEventsManager.GetTimeOffset(Guid.NewGuid()));
        }
    }
}
