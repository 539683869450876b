namespace Core
{
    public interface ISelectOnePasswordWebEntryResult
    {
        PasswordManagerAccess.OnePassword.Account Account { get; set; }

        bool Canceled { get; set; }

        string VaultID { get; set; }
    }
}
