namespace Core
{
    public interface IOpenTrueKeyResult
    {
        bool Canceled { get; }

        PasswordManagerAccess.TrueKey.Vault Vault { get; }
    }
}
