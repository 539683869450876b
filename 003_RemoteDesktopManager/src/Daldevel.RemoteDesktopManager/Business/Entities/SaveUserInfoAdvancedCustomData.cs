namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// What saving a user does beside the user record: create its database login, with integrated security.
    /// </summary>
    public class SaveUserInfoAdvancedCustomData
    {
        public SaveUserInfoAdvancedCustomData(bool createSQLServerLogin, bool integratedSecurity)
        {
            this.CreateSQLServerLogin = createSQLServerLogin;
            this.IntegratedSecurity = integratedSecurity;
        }

        public bool CreateSQLServerLogin { get; }

        public bool IntegratedSecurity { get; }
    }
}
