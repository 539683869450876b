namespace Client.Models
{
    /// <summary>
    /// The Client.Models namespace: SshTunnelConnectionSettingsView imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
