namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A view that shows the entries of a data source.
    /// </summary>
    public interface IConnectionSource
    {
        void RefreshView(bool keepSelection);

        void SelectConnection(Business.Connection connection);

        Business.Connection CurrentConnection { get; }

        Business.Connection[] CurrentConnections { get; }

        Business.Connection CurrentConnectionWithGroup { get; }

        Business.Connection[] CurrentConnectionsWithGroups { get; }

        string CurrentGroup { get; }

        Business.Connection CurrentGroupConnection { get; }

        bool IsConnectionRootSelected { get; }

        bool IsGroupSelected { get; }

        void BeginRename();

        void NotifyCurrentConnectionListChanged();

        void SelectGroup(string group, ConnectionRootType rootType);
    }
}
