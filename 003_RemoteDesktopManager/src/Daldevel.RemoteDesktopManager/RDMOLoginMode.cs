namespace Daldevel.RemoteDesktopManager
{
    public enum RDMOLoginMode
    {
        Default,
    }
}
