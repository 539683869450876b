namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class UserEntity
    {
        public bool IsAdministrator { get; set; }

        public UserAccountEntity UserAccount { get; set; } = new UserAccountEntity();

        public UserSecurityEntity UserSecurity { get; set; } = new UserSecurityEntity();
    }
}
