/*
 * Edits the TeamPass API key in the user settings. The key is loaded into a single entry, with
 * null showing as empty, and Ok stores whatever the entry holds (even an empty value), saves, and
 * closes with an Ok response.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System;

namespace Client.Windows.MyAccountSettings
{
    public class TeamPassMyAccountSettingsWindow : BaseModalDialog
    {
        [Builder.Object]
        private readonly Entry   txtKey;

        public
        TeamPassMyAccountSettingsWindow()
            : this(BuilderHelper.CreateBuilder())
        {
        }

        private
        TeamPassMyAccountSettingsWindow(Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            txtKey.Text      = DataSourceManager.UserSettings.TeamPassApiKey ?? String.Empty;
        }

        private void
        OnOk(object sender, EventArgs args)
        {
            DataSourceManager.UserSettings.TeamPassApiKey = txtKey.Text;
            DataSourceManager.SaveUserSettings();

            Respond(ResponseType.Ok);
            Hide();
        }
    }
}
