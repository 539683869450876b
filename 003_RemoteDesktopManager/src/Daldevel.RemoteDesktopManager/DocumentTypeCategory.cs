namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A category of the document entry types offered when an entry is added.
    /// </summary>
    public enum DocumentTypeCategory
    {
        Default,
    }
}
