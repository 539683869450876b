namespace Daldevel.RemoteDesktopManager.Tasks
{
    /// <summary>
    /// What a task is given on each heartbeat of the program.
    /// </summary>
    public class HeartBeatContext
    {
    }
}
