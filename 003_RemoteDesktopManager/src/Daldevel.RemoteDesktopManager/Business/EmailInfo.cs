namespace Daldevel.RemoteDesktopManager.Business
{
    public class EmailInfo
    {
        public string Body { get; set; }

        public string From { get; set; }

        public string Subject { get; set; }
    }
}
