namespace Core
{
    public interface ILogOpenConnectionComment
    {
        bool Canceled { get; }

        string Message { get; }

        string TicketNumber { get; }
    }
}
