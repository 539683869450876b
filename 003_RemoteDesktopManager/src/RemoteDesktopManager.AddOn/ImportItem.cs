namespace RemoteDesktopManager.AddOn
{
    public class ImportItem
    {
        public string Name { get; set; }

        public string Group { get; set; }

        public string Host { get; set; }

        public string ExistList { get; set; }

        public object Tag { get; set; }
    }
}
