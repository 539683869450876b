using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Client.Interfaces;
using Client.Views.Preferences.UserInterfacePreferences;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;
using static RemoteDesktopManager.Tests.Client.ModalAnswer;

namespace RemoteDesktopManager.Tests.Client
{
    [Collection("Gtk")]
    public class PreferencesTests
    {
        [Fact]
        public void APreferenceChangedInItsViewIsSavedIntoTheOptionsAndReadBack()
        {
            var home = Path.Combine(Path.GetTempPath(), "rdm-preferences-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "config"));
            try
            {
                OptionManager.LoadOptions();
                // A tray icon that an earlier test started outlives its main window: "Show" keeps the taskbar page's refresh off the window.
                OptionManager.Options.TrayiconVisibility = UIElementVisibility.Show;
                var shown = OptionManager.Options.ShowFavoriteInConnectionList;
                var window = new PreferencesWindow();
                var favorites = Field<List<ISettingPage>>(window, "pages").OfType<FavoritesUserInterfacePreferencesView>().Single();

                Field<Gtk.CheckButton>(favorites, "chkShowFavoriteIcon").Active = !shown;
                Call(window, "OnOk");
                OptionManager.LoadDefaultOption();
                OptionManager.LoadOptions();

                Assert.Equal(!shown, OptionManager.Options.ShowFavoriteInConnectionList);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
                OptionManager.LoadDefaultOption();
                if (Directory.Exists(home))
                {
                    Directory.Delete(home, true);
                }
            }
        }
    }
}
