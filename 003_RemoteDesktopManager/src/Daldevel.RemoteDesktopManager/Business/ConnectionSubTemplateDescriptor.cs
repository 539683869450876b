namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A sub-template of an entry type, offered beside the type when an entry is added.
    /// </summary>
    public class ConnectionSubTemplateDescriptor
    {
    }
}
