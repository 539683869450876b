namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConnectionPlayList
    {
        public string Name { get; set; }
    }
}
