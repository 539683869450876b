namespace Core
{
    public interface ITeamPassCredentialSelectionResult
    {
        string AccountID { get; }

        string AccountName { get; }

        bool Cancel { get; }

        string Login { get; }

        string Password { get; }
    }
}
