namespace Daldevel.RemoteDesktopManager.Presenter
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Presenter namespace: the data source settings views import it and use none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
