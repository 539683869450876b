// Stand-in for the Keeper Security SDK, which is not served here: a folder of a vault, known by its id and its parent's.
namespace KeeperSecurity.Vault
{
    public class FolderNode
    {
        public string FolderUid { get; set; }

        public string Name { get; set; }

        public string ParentUid { get; set; }

        public FolderType FolderType { get; set; }
    }
}
