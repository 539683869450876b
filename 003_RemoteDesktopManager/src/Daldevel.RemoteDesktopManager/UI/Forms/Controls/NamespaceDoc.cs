namespace Daldevel.RemoteDesktopManager.UI.Forms.Controls
{
    /// <summary>
    /// The form controls namespace: CredentialTrueKeyResolver and CredentialStickyPasswordResolver import it and use none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
