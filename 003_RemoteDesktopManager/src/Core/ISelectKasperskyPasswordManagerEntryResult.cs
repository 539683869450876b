namespace Core
{
    public interface ISelectKasperskyPasswordManagerEntryResult
    {
        bool Canceled { get; }

        PasswordManagerAccess.Kaspersky.Account SelectedAccount { get; }

        PasswordManagerAccess.Kaspersky.Credentials SelectedCredentials { get; }
    }
}
