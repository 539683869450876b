namespace RemoteDesktopManager.RPC
{
    /// <summary>
    /// What another instance of the program asks the running one: open or close entries, refresh what it shows.
    /// </summary>
    public interface IRDMProxy
    {
        void CloseConnections(string[] parameters);

        void Open();

        void Open(string[] parameters);

        string[] OpenedConnectionsID();

        void RefreshConnections();

        void RefreshDataSources();

        void RefreshRepositories();
    }
}
