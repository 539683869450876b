namespace Core
{
    public interface ISelectKeePassEntry
    {
    }
}
