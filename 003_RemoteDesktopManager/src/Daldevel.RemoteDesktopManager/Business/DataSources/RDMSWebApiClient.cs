using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The web API of a Remote Desktop Manager Server, as a signed-in data source calls it.
    /// </summary>
    public class RDMSWebApiClient
    {
        #region Constructors
        public RDMSWebApiClient(string serverUrl)
        {
            this.ServerUrl = (serverUrl ?? string.Empty).TrimEnd('/');
        }
        #endregion

        #region Properties
        /// <summary>
        /// The client certificate (from the personal store of the user) that the requests show the server; none when empty.
        /// </summary>
        public string ClientCertificateThumbprint { get; set; }

        public string ServerUrl { get; }

        public string Token { get; set; }

        /// <summary>
        /// How the last sign-in ended: signed in, refused, or waiting for the two factor code.
        /// </summary>
        public ServerLoginResult LoginResult { get; private set; } = ServerLoginResult.Failed;

        /// <summary>
        /// The second factor that the server asks for after the password (its kind and the account it was sent to); none when it asks for none.
        /// </summary>
        public TwoFactorInfo TwoFactorInfo { get; private set; }
        #endregion

        #region Members
        /// <summary>
        /// The token of a sign-in that waits for its two factor code; it becomes <see cref="Token"/> once the code is accepted.
        /// </summary>
        private string twoFactorToken;
        #endregion

        #region Methods
        /// <summary>
        /// The credential entries of the repository <paramref name="repositoryID"/>.
        /// </summary>
        public Models.SOLROTIA.EntrySummary[] GetCredentialEntries(Guid repositoryID)
        {
            return this.Post<Models.SOLROTIA.EntrySummary[]>("api/repository/" + repositoryID + "/credentials", new { });
        }

        /// <summary>
        /// The repositories (vaults) that the signed-in user may open.
        /// </summary>
        public RepositoryEntity[] GetRepositories()
        {
            return this.Post<RepositoryEntity[]>("api/repositories", new { });
        }

        public TwoFactorEntity GetUserTwoFactorEntity(Guid userID, TwoFactorAuthenticationType authenticationType)
        {
            return this.Post<TwoFactorEntity>("api/security/user/" + userID + "/twofactor", new { AuthenticationType = authenticationType });
        }

        /// <summary>
        /// Asks the server to send the signed-in user a new two factor validation code (by email or text message).
        /// </summary>
        public bool SendValidationCode()
        {
            try
            {
                return this.PostAs<bool>(this.twoFactorToken, "api/security/send2facode", new { });
            }
            catch (WebException)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the two factor code of the sign-in that waits for it; the sign-in is complete (the token kept) when the server accepts it.
        /// </summary>
        public bool Validate2fa(TwoFactorInfo twoFactorInfo)
        {
            try
            {
                if (!this.PostAs<bool>(this.twoFactorToken, "api/security/validate2fa", twoFactorInfo))
                {
                    return false;
                }
            }
            catch (WebException)
            {
                return false;
            }

            this.Token = this.twoFactorToken;
            this.twoFactorToken = null;
            this.LoginResult = ServerLoginResult.Succeed;
            return true;
        }

        /// <summary>
        /// The user name, domain and password of the credential entry <paramref name="entryID"/> of the repository <paramref name="repositoryID"/>.
        /// </summary>
        public global::RemoteDesktopManager.AddOn.CredentialInfo GetCredentialEntryDetails(string repositoryID, Guid entryID)
        {
            return this.Post<global::RemoteDesktopManager.AddOn.CredentialInfo>("api/connection/" + entryID + "/credentials", new { RepositoryID = repositoryID });
        }

        /// <summary>
        /// The privileged account (PAM) that the server checks out for the entry <paramref name="entryID"/>.
        /// </summary>
        public global::RemoteDesktopManager.AddOn.CredentialInfo GetPamCredentials(Guid entryID)
        {
            return this.Post<global::RemoteDesktopManager.AddOn.CredentialInfo>("api/pam/connection/" + entryID + "/credentials", new { });
        }

        /// <summary>
        /// The privileged-account checkouts of the server that are active or wait for an approval.
        /// </summary>
        public Daldevel.Server.Pam.Dto.PamCheckout[] GetActivePendingPamCheckouts()
        {
            return this.Post<Daldevel.Server.Pam.Dto.PamCheckout[]>("api/pam/checkouts/active-pending", new { });
        }

        /// <summary>
        /// Whether the server lets its users sign in with Azure AD.
        /// </summary>
        public bool IsAzureADAuthenticationEnabled()
        {
            return this.Post<bool>("api/authentication/azuread", new { });
        }

        /// <summary>
        /// Signs in with a user name and a password and keeps the token that the server gives.
        /// </summary>
        public bool Login(string userName, string password)
        {
            this.Token = null;
            this.twoFactorToken = null;
            var answer = this.Post<LoginAnswer>("api/login", new { UserName = userName, Password = password });
            this.LoginResult = answer?.Result ?? ServerLoginResult.Failed;
            this.TwoFactorInfo = answer?.TwoFactor;
            if (this.LoginResult == ServerLoginResult.TwoFactorRequired)
            {
                this.twoFactorToken = answer.Token;
            }
            else if (this.LoginResult == ServerLoginResult.Succeed)
            {
                this.Token = answer.Token;
            }

            return !string.IsNullOrEmpty(this.Token);
        }

        /// <summary>
        /// Ends the session on the server and forgets its token.
        /// </summary>
        public void Logout()
        {
            try
            {
                this.Post<bool>("api/logout", new { });
            }
            finally
            {
                this.Token = null;
            }
        }

        /// <summary>
        /// The entries of the repository <paramref name="repositoryID"/>.
        /// </summary>
        public Connection[] GetConnections(string repositoryID)
        {
            var entries = this.Post<string[]>("api/repository/" + repositoryID + "/connections", new { }) ?? new string[0];
            return entries.Select(entry => (Connection)SerializationManager.LoadObjectFromString(entry, typeof(Connection))).ToArray();
        }

        /// <summary>
        /// Adds or replaces the entry in the repository <paramref name="repositoryID"/>.
        /// </summary>
        public bool SaveConnection(string repositoryID, Connection connection)
        {
            // Whether the entry was changed offline is the offline cache's mark, not part of the entry the server keeps.
            var stored = connection.Copy();
            stored.OfflineAction = OfflineAction.NA;
            return this.Post<bool>("api/repository/" + repositoryID + "/connection/save", new { ID = connection.ID, Data = SerializationManager.SaveObjectToString(stored) });
        }

        public bool DeleteConnection(string repositoryID, Guid connectionID)
        {
            return this.Post<bool>("api/repository/" + repositoryID + "/connection/" + connectionID + "/delete", new { });
        }

        /// <summary>
        /// The signed-in user.
        /// </summary>
        public UserEntity GetCurrentUser()
        {
            return this.Post<UserAnswer>("api/security/me", new { })?.ToUser();
        }

        /// <summary>
        /// The users of the server (an administrator's call).
        /// </summary>
        public UserEntity[] GetUsers()
        {
            return (this.Post<UserAnswer[]>("api/security/users", new { }) ?? new UserAnswer[0]).Select(user => user.ToUser()).ToArray();
        }

        /// <summary>
        /// Adds (with its password) or updates the user; an empty password keeps the one it has.
        /// </summary>
        public bool SaveUser(UserEntity user, bool isUpdate, string password, Guid[] groups = null)
        {
            return this.Post<bool>("api/security/user/save", new
            {
                ID = user.ID,
                Name = user.UserSecurity.Name,
                IsAdministrator = user.UserSecurity.IsAdministrator,
                IsUpdate = isUpdate,
                Password = password,
                Xml = SerializationManager.SaveObjectToString(user),
                Groups = groups ?? this.GetUserGroups(user.ID)
            });
        }

        /// <summary>
        /// The security groups that the user or role <paramref name="userID"/> is in.
        /// </summary>
        public Guid[] GetUserGroups(Guid userID)
        {
            return this.Post<Guid[]>("api/security/user/" + userID + "/groups", new { }) ?? new Guid[0];
        }

        /// <summary>
        /// The roles (user groups) of the server, each with the users that are its members.
        /// </summary>
        public RoleEntity[] GetRoles(out Guid[][] members)
        {
            var answers = this.Post<RoleAnswer[]>("api/security/roles", new { }) ?? new RoleAnswer[0];
            members = answers.Select(role => role.Members ?? new Guid[0]).ToArray();
            return answers.Select(role => role.ToRole()).ToArray();
        }

        public SaveDataRowResult SaveRole(RoleEntity role, Guid[] groups)
        {
            return this.Post<SaveDataRowResult>("api/security/role/save", new
            {
                ID = role.ID,
                Name = role.UserSecurity.Name,
                IsAdministrator = role.UserSecurity.IsAdministrator,
                Xml = SerializationManager.SaveObjectToString(role),
                Groups = groups
            });
        }

        public bool DeleteRole(Guid roleID)
        {
            return this.Post<bool>("api/security/role/" + roleID + "/delete", new { });
        }

        public bool SaveRoleMembers(Guid roleID, Guid[] members)
        {
            return this.Post<bool>("api/security/role/" + roleID + "/members", new { Members = members });
        }

        /// <summary>
        /// The security groups of the server.
        /// </summary>
        public GroupInfoEntity[] GetGroups()
        {
            return this.Post<GroupInfoEntity[]>("api/security/groups", new { }) ?? new GroupInfoEntity[0];
        }

        public SaveDataRowResult SaveGroup(GroupInfoEntity group)
        {
            return this.Post<SaveDataRowResult>("api/security/group/save", new { group.ID, group.Name, group.Description });
        }

        public bool DeleteGroup(string groupID)
        {
            return this.Post<bool>("api/security/group/" + groupID + "/delete", new { });
        }

        /// <summary>
        /// The rights that users were given on the entries of the security group <paramref name="groupID"/>.
        /// </summary>
        public SecurityGroupAssignment[] GetGroupAssignments(string groupID)
        {
            return this.Post<SecurityGroupAssignment[]>("api/security/group/" + groupID + "/assignments", new { }) ?? new SecurityGroupAssignment[0];
        }

        public bool SaveGroupAssignments(string groupID, SecurityGroupAssignment[] assignments)
        {
            return this.Post<bool>("api/security/group/" + groupID + "/assignments/save", new { Assignments = assignments.Select(a => new { a.UserId, a.View, a.Add, a.Edit, a.Delete }) });
        }

        /// <summary>
        /// Changes the signed-in user's own password; false when the old one is wrong.
        /// </summary>
        public bool ChangePassword(string oldPassword, string newPassword)
        {
            return this.Post<bool>("api/security/changepassword", new { OldPassword = oldPassword, NewPassword = newPassword });
        }

        public bool DeleteUser(Guid userID)
        {
            return this.Post<bool>("api/security/user/" + userID + "/delete", new { });
        }

        /// <summary>
        /// The data source settings that the server keeps; whether it lets its users go offline is the server's own setting.
        /// </summary>
        public DataSourceSettings GetDataSourceSettings()
        {
            var answer = this.Post<SettingsAnswer>("api/datasource/settings", new { });
            var settings = string.IsNullOrEmpty(answer?.Xml) ? new DataSourceSettings() : SerializationManager.LoadObjectFromString<DataSourceSettings>(answer.Xml);
            settings.AllowOfflineMode = answer?.AllowOfflineMode ?? false;
            return settings;
        }

        public bool SaveDataSourceSettings(DataSourceSettings settings)
        {
            return this.Post<bool>("api/datasource/settings/save", new { Xml = SerializationManager.SaveObjectToString(settings) });
        }

        private T Post<T>(string path, object body)
        {
            return this.PostAs<T>(this.Token, path, body);
        }

        private T PostAs<T>(string token, string path, object body)
        {
            using (WebClient webClient = new CertificateWebClient(this.ClientCertificateThumbprint) { Encoding = Encoding.UTF8 })
            {
                webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
                if (!string.IsNullOrEmpty(token))
                {
                    webClient.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
                }

                string answer = webClient.UploadString(this.ServerUrl + "/" + path, JsonConvert.SerializeObject(body));
                return JsonConvert.DeserializeObject<T>(answer);
            }
        }
        #endregion

        #region Nested types
        private class LoginAnswer
        {
            public ServerLoginResult Result { get; set; } = ServerLoginResult.Failed;

            public string Token { get; set; }

            public TwoFactorInfo TwoFactor { get; set; }
        }

        private class SettingsAnswer
        {
            public bool AllowOfflineMode { get; set; }

            public string Xml { get; set; }
        }

        private class RoleAnswer : UserAnswer
        {
            public Guid[] Members { get; set; }

            public RoleEntity ToRole()
            {
                var role = string.IsNullOrEmpty(this.Xml) ? new RoleEntity() : (RoleEntity)SerializationManager.LoadObjectFromString(this.Xml, typeof(RoleEntity));
                this.Fill(role);
                return role;
            }
        }

        private class UserAnswer
        {
            public Guid ID { get; set; }

            public bool IsAdministrator { get; set; }

            public string Name { get; set; }

            public string Xml { get; set; }

            public UserEntity ToUser()
            {
                var user = string.IsNullOrEmpty(this.Xml) ? new UserEntity() : (UserEntity)SerializationManager.LoadObjectFromString(this.Xml, typeof(UserEntity));
                this.Fill(user);
                return user;
            }

            protected void Fill(UserEntity user)
            {
                user.UserSecurity.ID = this.ID;
                user.UserAccount.ID = this.ID;
                user.UserSecurity.Name = this.Name;
                user.UserSecurity.IsAdministrator = this.IsAdministrator;
                user.IsAdministrator = this.IsAdministrator;
            }
        }

        private class CertificateWebClient : WebClient
        {
            private readonly string thumbprint;

            public CertificateWebClient(string thumbprint)
            {
                this.thumbprint = thumbprint;
            }

            protected override WebRequest GetWebRequest(Uri address)
            {
                var request = base.GetWebRequest(address);
                Managers.ProxyManager.ApplyProxy(request);
                if (request is HttpWebRequest httpRequest && !string.IsNullOrEmpty(this.thumbprint))
                {
                    var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                    try
                    {
                        store.Open(OpenFlags.ReadOnly);
                        httpRequest.ClientCertificates.AddRange(store.Certificates.Find(X509FindType.FindByThumbprint, this.thumbprint, false));
                    }
                    finally
                    {
                        store.Close();
                    }
                }

                return request;
            }
        }
        #endregion
    }
}
