namespace Core
{
    public interface ISelectPamEntry
    {
    }
}
