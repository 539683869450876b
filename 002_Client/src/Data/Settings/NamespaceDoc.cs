namespace Data.Settings
{
    /// <summary>
    /// The client's settings namespace: DuoChooseDeviceWindow imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
