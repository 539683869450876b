namespace Daldevel.RemoteDesktopManager
{
    public enum JumpDisplayClue
    {
        Default,
    }
}
