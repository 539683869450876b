namespace Core
{
    public interface ISelectBitwardenPasswordEntryResult
    {
        bool Canceled { get; set; }

        PasswordManagerAccess.Bitwarden.Account SelectedAccount { get; set; }
    }
}
