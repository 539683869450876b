namespace Core
{
    public interface ISupportMessageResult
    {
        bool Canceled { get; set; }

        Daldevel.RemoteDesktopManager.Business.EmailInfo EmailInfo { get; set; }

        bool SendDataSourceInfo { get; set; }

        bool SendDiagnostic { get; set; }
    }
}
