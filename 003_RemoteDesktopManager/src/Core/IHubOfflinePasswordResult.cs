namespace Core
{
    public interface IHubOfflinePasswordResult
    {
        bool Canceled { get; }

        byte[] PrivateKeyBytes { get; }
    }
}
