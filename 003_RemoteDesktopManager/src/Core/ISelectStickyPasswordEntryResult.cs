namespace Core
{
    public interface ISelectStickyPasswordEntryResult
    {
        long AccountId { get; }

        bool Canceled { get; }

        string CredentialUsername { get; }
    }
}
