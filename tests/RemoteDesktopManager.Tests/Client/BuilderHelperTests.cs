using System.Reflection;
using Client.Windows;
using Xunit;

namespace RemoteDesktopManager.Tests.Client
{
    [Collection("Gtk")]
    public class BuilderHelperTests
    {
        [Fact]
        public void BuildsAWindowFromItsGladeFileAndConnectsItsHandlers()
        {
            var window = new AskMasterKeyWindow();
            var txtMasterKey = (Gtk.Entry)typeof(AskMasterKeyWindow).GetField("txtMasterKey", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
            var response = Gtk.ResponseType.None;
            window.Response += (sender, args) => response = args.ResponseId;

            txtMasterKey.Text = "correct horse";
            ((Gtk.Button)window.DefaultWidget).Click();

            Assert.Equal("correct horse", window.MasterKey);
            Assert.Equal(Gtk.ResponseType.Ok, response);
            window.Destroy();
        }
    }
}
