using System;
using System.IO;
using System.Reflection;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests.Client
{
    [Collection("Gtk")]
    public class ConnectionLogCommentTests
    {
        [Fact]
        public void ARequiredOpenCommentIsRefusedWhileEmptyAndKeptOnceGiven()
        {
            var home = Path.Combine(Path.GetTempPath(), "rdm-comment-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            var window = new ConnectionLogOpenConnectionCommentWindow(false, false) { Name = "Build server", IsRequired = true };
            try
            {
                var butOk = (Gtk.Button)typeof(ConnectionLogOpenConnectionCommentWindow).GetField("butOk", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
                var response = Gtk.ResponseType.None;
                window.Response += (sender, args) => response = args.ResponseId;

                window.Comment = "  ";
                Assert.False(butOk.Sensitive);

                window.Comment = "Patching the build server";
                Assert.True(butOk.Sensitive);
                butOk.Click();

                Assert.Equal(Gtk.ResponseType.Ok, response);
                Assert.Equal("Patching the build server", OptionManager.OptionExtension.LastOpenPromptMru.First);
            }
            finally
            {
                window.Destroy();
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
                if (Directory.Exists(home))
                {
                    Directory.Delete(home, true);
                }
            }
        }
    }
}
