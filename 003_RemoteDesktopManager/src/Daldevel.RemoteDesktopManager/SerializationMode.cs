namespace Daldevel.RemoteDesktopManager
{
    public enum SerializationMode
    {
        Default,
        SerializeAll,
    }
}
