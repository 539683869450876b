using Client.Views.Controls;
using Xunit;

namespace RemoteDesktopManager.Tests.Client
{
    [Collection("Gtk")]
    public class NumericEntryTests
    {
        [Fact]
        public void TakesOnlyDigitsThatKeepTheValueInItsRange()
        {
            var entry = new NumericEntry(1, 50) { Text = string.Empty };
            var position = 0;

            entry.InsertText("4", ref position);
            entry.InsertText("x", ref position);
            entry.InsertText("2", ref position);
            entry.InsertText("7", ref position);

            Assert.Equal("42", entry.Text);
            Assert.Equal(42, entry.Value);
        }
    }
}
