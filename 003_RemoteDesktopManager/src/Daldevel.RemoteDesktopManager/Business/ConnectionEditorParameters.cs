namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What the entry editor opens on and how.
    /// </summary>
    public class ConnectionEditorParameters : Services.IConnectionEditorParameters
    {
        public Connection Connection { get; set; }

        public ConnectionEditMode ConnectionEditMode { get; set; } = ConnectionEditMode.Default;

        public bool IsNew { get; set; }

        public bool ShowSidebar { get; set; } = true;
    }
}
