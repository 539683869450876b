namespace Daldevel.RemoteDesktopManager
{
    public enum SerializationFormat
    {
        Json,
        Xml,
        OldXml,
    }
}
