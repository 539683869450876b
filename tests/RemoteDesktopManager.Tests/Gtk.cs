using Xunit;

namespace RemoteDesktopManager.Tests
{
    /// <summary>
    /// GTK is initialised once, on the display that xvfb-run gives the tests, for the tests that make widgets.
    /// </summary>
    public sealed class GtkFixture
    {
        public GtkFixture()
        {
            Gtk.Application.Init();
        }
    }

    [CollectionDefinition("Gtk")]
    public sealed class GtkCollection : ICollectionFixture<GtkFixture>
    {
    }
}
