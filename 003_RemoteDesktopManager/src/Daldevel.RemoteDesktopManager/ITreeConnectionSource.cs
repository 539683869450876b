namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A view that shows the entries of a data source as a tree.
    /// </summary>
    public interface ITreeConnectionSource : IConnectionSource
    {
        void CollapseAll();

        void ExpandAll();
    }
}
