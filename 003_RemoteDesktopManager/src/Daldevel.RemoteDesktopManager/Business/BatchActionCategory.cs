namespace Daldevel.RemoteDesktopManager.Business
{
    public enum BatchActionCategory
    {
        Extract,
        Parent,
        Refactoring
    }
}
