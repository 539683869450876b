namespace appCode.UserSecurity
{
    /// <summary>
    /// The user security namespace: HubPrivateSecuritySubDataSource imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
