namespace Client.Views.PasswordEntries
{
    /// <summary>
    /// The Client.Views.PasswordEntries namespace: the password management data source settings views import it and use none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
