namespace Core
{
    public interface ISelectPassPortalEntryResult
    {
        bool Canceled { get; set; }

        string ClientID { get; set; }

        string ClientName { get; set; }

        string CredentialName { get; set; }

        string Description { get; set; }

        string ID { get; set; }

        string Username { get; set; }
    }
}
