namespace Daldevel.RemoteDesktopManager.Business
{
    public class PMProToken
    {
        public string UserName { get; set; }

        public string Workstation { get; set; }

        public string Token { get; set; }
    }
}
