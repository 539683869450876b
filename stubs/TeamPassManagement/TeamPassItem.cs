// Stand-in for the TeamPassManagement library: an item (credential) of a TeamPass folder.
namespace TeamPassManagement
{
    public class TeamPassItem
    {
        public string ID { get; set; }

        public string Label { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }
    }
}
