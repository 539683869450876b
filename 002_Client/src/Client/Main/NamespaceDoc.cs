namespace Client.Main
{
    /// <summary>
    /// The Client.Main namespace: SshTunnelConnectionSettingsView imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
