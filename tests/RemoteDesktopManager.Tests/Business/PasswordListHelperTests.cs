using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Xunit;

namespace RemoteDesktopManager.Tests.Business
{
    public class PasswordListHelperTests
    {
        [Fact]
        public void SortsThePasswordListByTheChosenColumn()
        {
            var items = new[]
            {
                new PasswordListItem { User = "carol", Host = "beta", Description = "b" },
                new PasswordListItem { User = "alice", Host = "gamma", Description = "c" },
                new PasswordListItem { User = "bob", Host = "alpha", Description = "a" },
            };

            Assert.Equal(new[] { "alpha", "beta", "gamma" }, PasswordListHelper.SortPasswordListItems(items, PasswordListSortPriority.Host).Select(x => x.Host));
            Assert.Equal(new[] { "alice", "bob", "carol" }, PasswordListHelper.SortPasswordListItems(items, PasswordListSortPriority.User).Select(x => x.User));
            Assert.Null(PasswordListHelper.SortPasswordListItems(null, PasswordListSortPriority.Description));
        }
    }
}
