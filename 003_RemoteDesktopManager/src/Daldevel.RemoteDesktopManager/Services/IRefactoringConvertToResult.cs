namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IRefactoringConvertToResult
    {
    }
}
