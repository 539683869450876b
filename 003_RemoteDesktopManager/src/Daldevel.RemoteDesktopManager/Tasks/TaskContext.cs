namespace Daldevel.RemoteDesktopManager.Tasks
{
    /// <summary>
    /// What a task is given when it runs.
    /// </summary>
    public class TaskContext
    {
    }
}
