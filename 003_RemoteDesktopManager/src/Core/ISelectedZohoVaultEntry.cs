namespace Core
{
    public interface ISelectedZohoVaultEntry
    {
        PasswordManagerAccess.ZohoVault.Account Account { get; }

        bool Canceled { get; }
    }
}
