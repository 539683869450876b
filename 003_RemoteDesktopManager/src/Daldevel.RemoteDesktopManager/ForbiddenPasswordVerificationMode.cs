namespace Daldevel.RemoteDesktopManager
{
    public enum ForbiddenPasswordVerificationMode
    {
        AbsoluteMatch
    }
}
