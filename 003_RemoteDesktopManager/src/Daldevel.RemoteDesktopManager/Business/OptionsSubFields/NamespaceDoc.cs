namespace Daldevel.RemoteDesktopManager.Business.OptionsSubFields
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Business.OptionsSubFields namespace: CredentialGeneralSettingsView imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
