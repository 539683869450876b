namespace Core
{
    public interface ISolroTiarkAskOptionResult
    {
        bool Canceled { get; }

        string Reason { get; }

        string TicketingSystem { get; }

        int TicketNumber { get; }
    }
}
