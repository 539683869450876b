// Stand-in for the TeamPassManagement library: a folder of a TeamPass server, as its API lists it.
namespace TeamPassManagement
{
    public class TeamPassFolder
    {
        public string ID { get; set; }

        public string Title { get; set; }
    }
}
