namespace Client.Native.Generic.RemoteClient
{
    /// <summary>
    /// The Client.Native.Generic.RemoteClient namespace: UIService (through the RemoteClient alias) imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
