namespace Client.Resources
{
    /// <summary>
    /// The Client.Resources namespace: ApplicationLoginWindow imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
