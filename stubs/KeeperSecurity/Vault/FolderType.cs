// Stand-in for the Keeper Security SDK, which is not served here: the kind of a vault folder (a folder of the user's own, or a shared folder).
namespace KeeperSecurity.Vault
{
    public enum FolderType
    {
        UserFolder,
        SharedFolder
    }
}
