using Xunit;

// The program keeps its state (options, the open data source, the UI service) in static classes: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
