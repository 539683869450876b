namespace Client.Native.Common
{
    /// <summary>
    /// The Client.Native.Common namespace: UIService imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
