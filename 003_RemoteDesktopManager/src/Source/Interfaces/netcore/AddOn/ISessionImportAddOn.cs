/*
 * Import add-on: ListItem supplies ImportItem entries, and Import turns items into sessions for
 * currentGroup.
 */
namespace RemoteDesktopManager.AddOn
{
    public interface ISessionImportAddOn : IAddOn
    {
        string MenuText { get; }
        ISession[] Import(string currentGroup, ImportItem[] items);

        ImportItem[] ListItem();
    }
}
