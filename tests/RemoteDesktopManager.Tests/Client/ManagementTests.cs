using System;
using System.IO;
using Client.Views.Controls;
using Client.Views.Management.User;
using Client.Windows;
using Client.Windows.Management.User;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;
using static RemoteDesktopManager.Tests.Client.ModalAnswer;

namespace RemoteDesktopManager.Tests.Client
{
    [Collection("Gtk")]
    public class ManagementTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "rdm-management-" + Guid.NewGuid());

        public ManagementTests()
        {
            DataSourceService.DataSource = new SQLiteConnectionDataSource { Database = Path.Combine(this.folder, "Connections.db") };
        }

        public void Dispose()
        {
            DataSourceService.DataSource = null;
            if (Directory.Exists(this.folder))
            {
                Directory.Delete(this.folder, true);
            }
        }

        // The local SQLite data source has no security (Security.IsSupported is false): its SaveUser answers Error,
        // so a user accepted in the user window is not kept, and UsersView goes on listing no user.
        [Fact]
        public void AUserAcceptedInTheUserWindowIsNotKeptByTheLocalDataSourceWhichHasNoSecurity()
        {
            var view = new UsersView(new CurrentDataSourceSecurityManager());
            var response = Gtk.ResponseType.None;
            Answering<UserInfoWindow>(window =>
            {
                var general = Field<UserGeneralSettingsView>(window, "userGeneralSettingsView");
                Field<Gtk.Entry>(general, "txtUserName").Text = "jdoe";
                Field<PasswordEntry>(general, "txtPassword").Password = "Secret-123";
                window.Response += (sender, args) => response = args.ResponseId;
                Call(window, "OnOk");
            }, () => Field<Gtk.Button>(view, "butAddUser").Click());

            Assert.Equal(Gtk.ResponseType.Ok, response);
            Assert.False(DataSourceService.DataSource.Security.IsSupported);
            Assert.Equal(0, Field<Gtk.ListStore>(view, "storeUsers").IterNChildren());
            view.Destroy();
        }

        [Fact]
        public void APasswordThatBreaksTheDataSourcePasswordPolicyIsRefused()
        {
            var dataSource = DataSourceService.DataSource;
            DataSourceManager.SaveDataSourceSettings(dataSource, new DataSourceSettings { CustomUserPasswordTemplateUsage = PasswordComplexityTemplateUsage.Strong8char });
            ConnectionService.RefreshDataSourceSettings();
            var window = new ResetPasswordWindow(true);
            var response = Gtk.ResponseType.None;
            window.Response += (sender, args) => response = args.ResponseId;

            Field<PasswordEntry>(window, "txtNewPassword").Password = Field<PasswordEntry>(window, "txtConfirmPassword").Password = "password";
            Call(window, "OnOk");
            Assert.Equal(Gtk.ResponseType.None, response);

            Field<PasswordEntry>(window, "txtNewPassword").Password = Field<PasswordEntry>(window, "txtConfirmPassword").Password = "Pass-w0rd";
            Call(window, "OnOk");
            Assert.Equal(Gtk.ResponseType.Ok, response);
            Assert.Equal("Pass-w0rd", window.NewPassword);
            window.Destroy();
        }
    }
}
