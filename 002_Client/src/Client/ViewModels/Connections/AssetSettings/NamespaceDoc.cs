namespace Client.ViewModels.Connections.AssetSettings
{
    /// <summary>
    /// The Client.ViewModels.Connections.AssetSettings namespace: the asset settings views import it and use none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
