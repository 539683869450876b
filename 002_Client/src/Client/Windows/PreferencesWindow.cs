using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Preferences.AdvancedPreferences;
using Client.Views.Preferences.BrowserExtensionsPreferences;
using Client.Views.Preferences.SecurityPreferences;
using Client.Views.Preferences.SessionTypePreferences;
using Client.Views.Preferences.UserInterfacePreferences;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// The application's options, one page per preference view; OK saves what every page holds into the option file.
    /// </summary>
    public class PreferencesWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Notebook notebookPages;

        private readonly List<ISettingPage> pages = new List<ISettingPage>();
        #endregion

        #region Constructor
        public PreferencesWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private PreferencesWindow(Builder builder) : base(builder.GetRawOwnedObject("PreferencesWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.AddPage(new UserInterfaceUserInterfacePreferencesView(), UIResources.gbUserInterface);
            this.AddPage(new DashboardUserInterfacePreferencesView(), UIResources.gbDashboard);
            this.AddPage(new TreeViewUserInterfacePreferencesView(), UIResources.gbTreeView);
            this.AddPage(new FavoritesUserInterfacePreferencesView(), UIResources.gbFavorites);
            this.AddPage(new TaskbarUserInterfacePreferencesView(), UIResources.gbTaskbar);
            this.AddPage(new SessionTypeSessionTypePreferencesView(), UIResources.gbSessionTypes);
            this.AddPage(new SecurityPreferencesView(), UIResources.gbSecurity);
            this.AddPage(new BrowserExtensionsPreferencesView(), UIResources.gbBrowserExtensions);
            this.AddPage(new AdvancedPreferencesView(), UIResources.gbAdvanced);

            this.ShowAll();
        }
        #endregion

        #region Methods
        private void AddPage(object page, string title)
        {
            if (page is Widget widget)
            {
                this.notebookPages.AppendPage(widget, new Label(title));
            }

            if (page is ISettingPage settingPage)
            {
                this.pages.Add(settingPage);
            }
        }
        #endregion

        #region UI Events
        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Destroy();
        }

        private void OnOk(object sender, EventArgs args)
        {
            foreach (ISettingPage page in this.pages)
            {
                if (!page.Save())
                {
                    return;
                }
            }

            OptionManager.SaveOptions();
            this.Respond(ResponseType.Ok);
            this.Destroy();
        }
        #endregion
    }
}
