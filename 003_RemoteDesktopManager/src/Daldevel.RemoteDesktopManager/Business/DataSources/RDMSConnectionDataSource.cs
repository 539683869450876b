using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Entries kept by a Remote Desktop Manager Server.
    /// </summary>
    [Serializable]
    public class RDMSConnectionDataSource : BaseConnectionDataSource
    {
        public override DataSourceType DataSourceType => DataSourceType.RDMS;

        public override bool IsAdvancedDataSource => true;

        /// <summary>
        /// Signed in: the server gave a token (after the two factor code where it asks for one).
        /// </summary>
        public override bool IsLogged => !string.IsNullOrEmpty(this.Client?.Token);

        public override bool SupportLogOff => true;

        /// <summary>
        /// The entries read are kept in the offline cache, unless the data source's caching mode says never.
        /// </summary>
        public override bool SupportOfflineMode => this.SessionCachingType != SessionCachingType.NeverCache;

        public override bool SupportPingOnline => true;

        /// <summary>
        /// How far the data source may go offline is the server's data source settings' say; the definition only turns it off (never cache).
        /// </summary>
        protected override OfflineMode OfflineModeOverride => this.SupportOfflineMode ? base.OfflineModeOverride | OfflineMode.ReadLiveWriteOffline : OfflineMode.None;

        [System.Xml.Serialization.XmlIgnore]
        public RDMSWebApiClient Client { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public Entities.RDMSLoginInfo LoginInfo { get; set; }

        /// <summary>
        /// Whether the server can be reached and lets its users sign in with Azure AD.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool AuthenticationWithAzureAD
        {
            get
            {
                try
                {
                    return new RDMSWebApiClient(this.Server).IsAzureADAuthenticationEnabled();
                }
                catch (System.Net.WebException e)
                {
                    Managers.LogManager.LogError(e);
                    return false;
                }
            }
        }

        public Constants.ClientCertificateAuthentication ClientCertificateAuthentication { get; set; }

        public string ClientCertificateThumbprint { get; set; }

        public bool IsDVLSCredentialMode { get; set; }

        public string Server { get; set; }

        public bool UseAzureADAuthentication { get; set; }

        public bool UseWindowsAuthentication { get; set; }

        public string UserName { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string Password { get; set; }

        /// <summary>
        /// Asks the server to send the user a new two factor validation code; false when the server cannot be reached.
        /// </summary>
        public bool SendValidationCode()
        {
            if (this.Client == null)
            {
                this.Client = new RDMSWebApiClient(this.Server);
            }

            return this.Client.SendValidationCode();
        }

        /// <summary>
        /// The credential entries of a repository of the server, signing in first when not signed in yet.
        /// </summary>
        public Models.SOLROTIA.EntrySummary[] GetCredentialEntries(Guid repositoryID)
        {
            if (!this.EnsureSignedIn())
            {
                return new Models.SOLROTIA.EntrySummary[0];
            }

            return this.Client.GetCredentialEntries(repositoryID) ?? new Models.SOLROTIA.EntrySummary[0];
        }

        /// <summary>
        /// Lets the user choose one of the repositories of the server (signing in first when <paramref name="signIn"/> or not signed in yet); null when he cancels.
        /// </summary>
        public Entities.RepositoryEntity SelectRepository(bool signIn)
        {
            if (this.Client == null || signIn)
            {
                this.Client = this.CreateClient();
            }

            if (!this.EnsureSignedIn())
            {
                throw new UnauthorizedAccessException(Properties.MsgResources.TheUserIsInvalid);
            }

            var repositories = this.Client.GetRepositories() ?? new Entities.RepositoryEntity[0];
            if (repositories.Length == 0)
            {
                return null;
            }

            var result = Kernel.UIService.Service?.ShowSelectRepository(repositories);
            return result == null || result.Canceled ? null : result.Repository;
        }

        private RDMSWebApiClient CreateClient()
        {
            return new RDMSWebApiClient(this.Server)
            {
                ClientCertificateThumbprint = this.ClientCertificateAuthentication == Constants.ClientCertificateAuthentication.ThumbPrint ? this.ClientCertificateThumbprint : null
            };
        }

        private bool EnsureSignedIn()
        {
            this.Login();
            return this.IsLogged;
        }

        /// <summary>
        /// The user name, domain and password of a credential entry of this server, signing in first when not signed in yet.
        /// </summary>
        public global::RemoteDesktopManager.AddOn.CredentialInfo GetCredentialEntryDetails(Guid entryID)
        {
            if (this.Client == null)
            {
                this.Client = new RDMSWebApiClient(this.Server);
            }

            if (string.IsNullOrEmpty(this.Client.Token) && !this.Client.Login(this.UserName, this.Password))
            {
                return null;
            }

            return this.Client.GetCredentialEntryDetails(this.RepositoryID, entryID);
        }

        /// <summary>
        /// The privileged-account checkouts of the server that are active or wait for an approval; none when the server cannot be reached.
        /// </summary>
        public Daldevel.Server.Pam.Dto.PamCheckout[] GetActivePendingPamCheckouts()
        {
            if (this.Client == null)
            {
                this.Client = new RDMSWebApiClient(this.Server);
            }

            try
            {
                if (string.IsNullOrEmpty(this.Client.Token) && !this.Client.Login(this.UserName, this.Password))
                {
                    return null;
                }

                return this.Client.GetActivePendingPamCheckouts();
            }
            catch (System.Net.WebException e)
            {
                Managers.LogManager.LogError(e);
                return null;
            }
        }

        /// <summary>
        /// Signs in with the user name and password of the data source, asking for them (ShowRDMSLogin) where they are to be
        /// prompted or missing, then for the two factor code (ShowRDMSTwoFactorLogin) when the server asks for one.
        /// A refused sign-in says so and leaves the data source signed out; a cancelled one sets UserCancelled.
        /// </summary>
        public override void Login()
        {
            if (this.IsLogged || this.IsOffline)
            {
                return;
            }

            string userName = this.UserName;
            string password = this.Password;
            var offlineAvailable = this.HasOfflineCache();
            if (this.PromptForUserName || this.PromptForPassword || string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                var login = Kernel.UIService.ShowRDMSLogin(userName, password, this.PromptForUserName || string.IsNullOrEmpty(userName), offlineAvailable);
                if (login != null && login.GoOffline && offlineAvailable)
                {
                    this.GoOfflineFromSignIn();
                    return;
                }

                if (login == null || login.Canceled || login.GoOffline)
                {
                    this.UserCancelled = true;
                    return;
                }

                userName = login.UserName;
                password = login.Password;
            }

            this.Client = this.CreateClient();
            bool loggedIn;
            try
            {
                loggedIn = this.Client.Login(userName, password) || (this.Client.LoginResult == ServerLoginResult.TwoFactorRequired && this.ValidateTwoFactor());
            }
            catch (System.Net.WebException e)
            {
                Managers.LogManager.LogError(e);
                if (offlineAvailable && (this.AutoGoOffline || Kernel.UIService.ShowUnableToConnectToDataSource(this, e, null) == System.Windows.Forms.DialogResult.Yes))
                {
                    // The server can't be reached: the entries are read from the offline cache until Go Online.
                    this.GoOfflineFromSignIn();
                    return;
                }

                if (!offlineAvailable)
                {
                    Managers.UIManager.ShowErrorMessage(this.GetConnectionErrorMessage(e));
                }

                return;
            }

            if (!loggedIn)
            {
                if (!this.UserCancelled)
                {
                    Managers.UIManager.ShowErrorMessage(this.Client.LoginResult == ServerLoginResult.TwoFactorRequired ? Properties.MsgResources.TwoFactorValidationFailed : Properties.MsgResources.TheUserIsInvalid);
                }

                return;
            }

            this.UserCancelled = false;
            this.LoggedUserName = userName;
            if (!this.PromptForPassword)
            {
                this.Password = password;
            }
        }

        /// <summary>
        /// The server answers (any answer, even a refusal): the data source can go back online.
        /// </summary>
        public override bool PingOnline()
        {
            try
            {
                new RDMSWebApiClient(this.Server).IsAzureADAuthenticationEnabled();
                return true;
            }
            catch (System.Net.WebException e)
            {
                return e.Response != null;
            }
        }

        public override void Logoff(bool resetCredentials = true)
        {
            try
            {
                if (this.IsLogged)
                {
                    this.Client.Logout();
                }
            }
            catch (System.Net.WebException e)
            {
                Managers.LogManager.LogError(e);
            }

            this.Client = null;
            this.LoggedUserName = null;
            this.ResetUserCache();
            if (resetCredentials && this.PromptForPassword)
            {
                this.Password = null;
            }
        }

        /// <summary>
        /// The entries of the current repository, signing in first; the repository is chosen when the one kept is not on the server.
        /// </summary>
        public override Connection[] GetConnections()
        {
            this.Login();
            if (this.IsOffline)
            {
                return Managers.OfflineManager.PreloadConnections(this)?.ToArray();
            }

            if (!this.IsLogged)
            {
                return new Connection[0];
            }

            Connection[] connections;
            try
            {
                if (this.ResolveRepository() == null)
                {
                    return new Connection[0];
                }

                connections = this.Client.GetConnections(this.RepositoryID);
            }
            catch (System.Net.WebException e)
            {
                Managers.LogManager.LogError(e);
                Managers.UIManager.ShowErrorMessage(this.GetConnectionErrorMessage(e));
                return new Connection[0];
            }

            foreach (var connection in connections)
            {
                connection.RepositoryID = this.RepositoryID;
                connection.OfflineAction = OfflineAction.NA;
            }

            return connections;
        }

        public override bool? SaveConnection(Connection connection)
        {
            if (!this.EnsureSignedIn())
            {
                return false;
            }

            try
            {
                return this.Client.SaveConnection(this.RepositoryID, connection);
            }
            catch (System.Net.WebException e)
            {
                Managers.LogManager.LogError(e);
                Managers.UIManager.ShowErrorMessage(this.GetConnectionErrorMessage(e));
                return false;
            }
        }

        public override bool DeleteConnection(Connection connection)
        {
            return this.EnsureSignedIn() && this.Client.DeleteConnection(this.RepositoryID, connection.ID);
        }

        /// <summary>
        /// The settings that the server keeps for its data source; offline, those read last (kept in the cache); the defaults where it can't be reached.
        /// </summary>
        public override DataSourceSettings GetDataSourceSettings()
        {
            if (this.IsOffline)
            {
                var kept = this.HasOfflineCache() ? this.OfflineEngine.GetDataSourceSettings() : null;
                return string.IsNullOrEmpty(kept) ? this.Engine.DataSourceSettings : Managers.SerializationManager.LoadObjectFromString<DataSourceSettings>(kept);
            }

            if (!this.EnsureSignedIn())
            {
                return base.GetDataSourceSettings();
            }

            try
            {
                return this.Client.GetDataSourceSettings();
            }
            catch (System.Net.WebException e)
            {
                Managers.LogManager.LogError(e);
                return base.GetDataSourceSettings();
            }
        }

        public override void SaveDataSourceSettings(DataSourceSettings settings)
        {
            if (!this.EnsureSignedIn())
            {
                return;
            }

            try
            {
                this.Client.SaveDataSourceSettings(settings);
            }
            catch (System.Net.WebException e)
            {
                Managers.LogManager.LogError(e);
                Managers.UIManager.ShowErrorMessage(this.GetConnectionErrorMessage(e));
            }
        }

        /// <summary>
        /// Opens the data source offline at sign-in: the user's rights and repository as the offline cache kept them.
        /// </summary>
        private void GoOfflineFromSignIn()
        {
            this.IsOffline = true;
            Managers.OfflineManager.LoadSecurity(this);
        }

        /// <summary>
        /// Whether an offline cache of the repository, not expired, can be opened: read as it is, without the checks of the
        /// offline manager, which clear the cache of a data source whose settings (not read yet at sign-in) forbid offline mode.
        /// </summary>
        private bool HasOfflineCache()
        {
            if (string.IsNullOrEmpty(this.RepositoryID) || !this.AllowOffline(OfflineMode.ReadOffline)
                || (this.LastKnownOfflineMode != OfflineMode.Unknown && (this.LastKnownOfflineMode & OfflineMode.ReadOffline) != OfflineMode.ReadOffline)
                || !Managers.OfflineManager.OfflineFileExists(this.OfflineEngine))
            {
                return false;
            }

            this.OfflineEngine.Initialize();
            return !this.OfflineEngine.IsExpired;
        }

        protected override SecuritySubDataSource CreateSecuritySubDataSource()
        {
            return new RDMSSecuritySubDataSource();
        }

        /// <summary>
        /// The repository of the server that RepositoryID names; when the server has no such repository, its only one, or the
        /// one the user chooses among several (SelectRepositoryWindow); none when he cancels.
        /// </summary>
        private Entities.RepositoryEntity ResolveRepository()
        {
            var repositories = this.Client.GetRepositories() ?? new Entities.RepositoryEntity[0];
            var repository = repositories.FirstOrDefault(r => string.Equals(r.ID.ToString(), this.RepositoryID, StringComparison.OrdinalIgnoreCase));
            if (repository == null && repositories.Length == 1)
            {
                repository = repositories[0];
            }
            else if (repository == null && repositories.Length > 1)
            {
                var result = Kernel.UIService.Service?.ShowSelectRepository(repositories);
                repository = result == null || result.Canceled ? null : result.Repository;
            }

            this.Repository = repository;
            if (repository != null && !string.Equals(this.RepositoryID, repository.ID.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                // The repository chosen is part of the data source's definition, kept for the next sign-in.
                this.RepositoryID = repository.ID.ToString();
                if (Kernel.OptionService.OptionSensitive.DataSources.Contains(this))
                {
                    Kernel.OptionService.SaveOptionsSensitive();
                }
            }

            return repository;
        }

        /// <summary>
        /// Asks for the two factor code until the server accepts one; false when the user cancels.
        /// </summary>
        private bool ValidateTwoFactor()
        {
            var twoFactorInfo = this.Client.TwoFactorInfo ?? new TwoFactorInfo();
            bool firstAttempt = true;
            while (true)
            {
                var answer = Kernel.UIService.ShowRDMSTwoFactorLogin(twoFactorInfo, false, true, firstAttempt);
                if (answer == null || answer.Canceled)
                {
                    this.UserCancelled = true;
                    return false;
                }

                twoFactorInfo.ValidationCode = answer.ValidationCode;
                if (this.Client.Validate2fa(twoFactorInfo))
                {
                    return true;
                }

                firstAttempt = false;
            }
        }

        public override Entities.TwoFactorEntity GetBaseUserTwoFactorEntity(Guid userID, TwoFactorAuthenticationType authenticationType)
        {
            return this.Client?.GetUserTwoFactorEntity(userID, authenticationType);
        }

        [System.Xml.Serialization.XmlIgnore]
        public string LoggedUserName { get; set; }

        public bool UseOffice365Authentication { get; set; }

        /// <summary>
        /// A user signed in with Azure AD uses the Office 365 sign-in when the name is an e-mail address.
        /// </summary>
        public void ValidateUseOffice365Authentication(string userName)
        {
            this.UseOffice365Authentication = this.UseAzureADAuthentication && !string.IsNullOrEmpty(userName) && userName.Contains("@");
        }

        public const string DefaultServerName = "https://localhost/dvls";

        public bool AutoGoOffline { get; set; }

        public AzureInteractiveMode AzureInteractiveMode { get; set; } = AzureInteractiveMode.WindowsCurrentUserLogin;

        public PingOnlineMethod PingOnlineMethod { get; set; }

        public bool PromptForOfflineMode { get; set; }

        public bool PromptForPassword { get; set; }

        public bool PromptForUserName { get; set; }

        public int Timeout { get; set; } = 5;

        /// <summary>
        /// The offline cache no longer matches the data source when its server, user or repository changed since the old copy.
        /// </summary>
        public void OfflineCacheDirty(BaseConnectionDataSource oldDataSource)
        {
            if (oldDataSource is RDMSConnectionDataSource old
                && (!string.Equals(old.Server, this.Server, StringComparison.OrdinalIgnoreCase)
                    || !string.Equals(old.UserName, this.UserName, StringComparison.OrdinalIgnoreCase)
                    || old.RepositoryID != this.RepositoryID))
            {
                this.IsOfflineCacheDirty = true;
            }
        }

        /// <summary>
        /// Signs in to the server with the data source's user; the message says why it failed, and serverReached whether the server answered at all.
        /// </summary>
        public bool TestConnection(out string message, out bool serverReached)
        {
            message = string.Empty;
            serverReached = false;
            try
            {
                var client = new RDMSWebApiClient(this.Server);
                var loggedIn = client.Login(this.UserName, this.Password) || client.LoginResult == ServerLoginResult.TwoFactorRequired;
                serverReached = true;
                if (!loggedIn)
                {
                    message = Properties.MsgResources.TheUserIsInvalid;
                }

                return loggedIn;
            }
            catch (System.Net.WebException ex)
            {
                serverReached = ex.Response != null;
                message = ex.Message;
                return false;
            }
        }
    }
}
