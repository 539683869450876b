namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IPromptSolroTiarkAIMResult
    {
        bool Canceled { get; set; }

        string Result { get; set; }
    }
}
