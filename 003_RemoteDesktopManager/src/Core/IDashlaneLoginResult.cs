namespace Core
{
    public interface IDashlaneLoginResult
    {
        bool Canceled { get; }

        bool Remember { get; }

        string Result { get; }

        bool Retry { get; }
    }
}
