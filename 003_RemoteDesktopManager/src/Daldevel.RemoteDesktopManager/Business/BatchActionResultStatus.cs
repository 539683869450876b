namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The outcome of an action on one entry of a batch.
    /// </summary>
    public enum BatchActionResultStatus
    {
        Success,
        Error,
        Skip
    }
}
