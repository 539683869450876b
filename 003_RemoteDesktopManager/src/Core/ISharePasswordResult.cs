namespace Core
{
    public interface ISharePasswordResult
    {
    }
}
