namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRefactoringSelectParentResult
    {
        bool Canceled { get; }
        Daldevel.RemoteDesktopManager.Business.Connection NewParent { get; }
        bool UseInheritedVPN { get; }
        bool UseParentCredentials { get; }
    }
}
