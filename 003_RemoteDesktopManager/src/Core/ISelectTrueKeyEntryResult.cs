namespace Core
{
    public interface ISelectTrueKeyEntryResult
    {
        bool Canceled { get; }

        PasswordManagerAccess.TrueKey.Account SelectedAccount { get; }
    }
}
