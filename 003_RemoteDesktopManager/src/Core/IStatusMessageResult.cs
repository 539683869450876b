namespace Core
{
    public interface IStatusMessageResult
    {
    }
}
