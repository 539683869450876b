// Stand-in for the Keeper Security SDK, which is not served here: a custom field of a record.
namespace KeeperSecurity.Vault
{
    public class CustomField
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
