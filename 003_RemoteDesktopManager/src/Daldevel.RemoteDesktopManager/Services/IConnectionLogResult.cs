namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IConnectionLogResult
    {
        bool Canceled { get; set; }

        string Message { get; set; }

        string TicketNumber { get; set; }
    }
}
