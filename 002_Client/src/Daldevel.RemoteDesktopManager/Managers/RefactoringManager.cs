using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The refactorings of entries (convert, extract, parent, unparent), carried out on the data source.
    /// </summary>
    public static class RefactoringManager
    {
        #region Properties
        public static RefactoringAction[] Refactorings => new RefactoringAction[]
        {
            new ConvertWithTemplateRefactoring(),
            new ConvertWithTypeRefactoring(),
            new ExtractContactRefactoring(),
            new ExtractCredentialEntryRefactoring(),
            new ExtractVPNRefactoring(),
            new ParentConnectionRefactoring(),
            new UnParentConnectionRefactoring(),
        };
        #endregion

        #region Methods
        /// <summary>
        /// Runs the refactoring on copies of the selected entries, then saves what it added, edited and deleted, and selects the entries it names.
        /// </summary>
        public static bool Execute(IConnectionSource source, RefactoringAction refactoring)
        {
            Connection[] selected = source.CurrentConnections.Select(CopyOf).ToArray();

            if (!refactoring.Execute(selected))
            {
                return false;
            }

            var dataSource = ConnectionManager.DataSource;

            foreach (Connection connection in refactoring.AddedConnection)
            {
                ConnectionManager.AddConnection(dataSource, connection, false, false, false);
            }

            foreach (Connection connection in refactoring.EditedConnection)
            {
                Connection original = EngineCurrencyManager.CurrentUIEngine.FindConnection(connection.ID);
                ConnectionManager.SaveConnection(dataSource, connection, original, ConnectionDataSourceDestination.Default, true, true);
            }

            foreach (Connection connection in refactoring.DeletedConnection)
            {
                ConnectionManager.DeleteConnection(dataSource, connection);
            }

            source.RefreshView(false);
            source.NotifyCurrentConnectionListChanged();

            foreach (Connection connection in refactoring.ToSelectConnection)
            {
                source.SelectConnection(connection);
            }

            return true;
        }

        /// <summary>
        /// A copy of the entry to refactor; a sub-entry's copy is taken from a copy of its parent, so that it keeps its parent.
        /// </summary>
        private static Connection CopyOf(Connection connection)
        {
            if (connection.Parent == null)
            {
                return connection.Clone(true);
            }

            return connection.Parent.Clone(true).Children.First(child => child.ID == connection.ID);
        }
        #endregion
    }
}
