namespace Client.Windows.Rdm
{
    /// <summary>
    /// The Client.Windows.Rdm namespace: DuoAuthenticationWindow imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
