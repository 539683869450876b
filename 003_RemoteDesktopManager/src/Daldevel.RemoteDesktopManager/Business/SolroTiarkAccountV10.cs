namespace Daldevel.RemoteDesktopManager.Business
{
    public class SolroTiarkAccountV10
    {
        public bool AccessRestrictedToRemoteMachines { get; set; }

        public string Domain { get; set; }

        public string ID { get; set; }

        public string Name { get; set; }

        public string[] RemoteMachines { get; set; } = new string[0];

        public string Username { get; set; }

        public string Address { get; set; }

        public string PlatformID { get; set; }

        public string SafeName { get; set; }
    }
}
