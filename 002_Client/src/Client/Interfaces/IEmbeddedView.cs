using Daldevel.RemoteDesktopManager.Business;

namespace Client.Interfaces
{
    /// <summary>
    /// A session shown inside the main window.
    /// </summary>
    public interface IEmbeddedView
    {
        Connection Connection { get; }

        void Close();

        void Reconnect();
    }
}
