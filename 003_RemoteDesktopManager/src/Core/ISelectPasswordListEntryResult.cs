namespace Core
{
    public interface ISelectPasswordListEntryResult
    {
    }
}
