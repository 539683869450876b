namespace Client.Common
{
    /// <summary>
    /// The Client.Common namespace: the password policy and validation data source settings views import it and use none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
