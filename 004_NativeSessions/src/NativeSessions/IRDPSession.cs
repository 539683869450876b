namespace Daldevel.NativeSessions
{
    public interface IRDPSession
    {
    }
}
