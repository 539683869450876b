namespace Core
{
    public interface ISelectOnePasswordEntryResult
    {
    }
}
