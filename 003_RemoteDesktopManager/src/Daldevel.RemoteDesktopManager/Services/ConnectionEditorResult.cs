namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The outcome of the entry editor: whether the entry was changed.
    /// </summary>
    public class ConnectionEditorResult : IConnectionEditorResult
    {
        public bool Edited { get; set; }
    }
}
