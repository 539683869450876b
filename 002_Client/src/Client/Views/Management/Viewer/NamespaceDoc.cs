namespace Client.Views.Management.Viewer
{
    /// <summary>
    /// The Client.Views.Management.Viewer namespace: UserGeneralSettingsView import it and use none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
