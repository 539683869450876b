namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An entry (record) of a Password Safe database.
    /// </summary>
    public class PasswordSafeEntry
    {
        public string Group { get; set; }

        public string Password { get; set; }

        public string Title { get; set; }

        public string UserName { get; set; }

        public string Uuid { get; set; }
    }
}
