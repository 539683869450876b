namespace Daldevel.RemoteDesktopManager
{
    public enum DocumentDataMode
    {
        Base,
        Data,
        Attached,
        HyperLink,
        InternalDocument,
        PrivateAttachment,
        StoredInDatabase,
        StoredInDataSource,
        Web,
        Base64Binary
    }
}
