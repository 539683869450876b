namespace Daldevel.RemoteDesktopManager.Business.Models.SOLROTIA
{
    public class EntrySummary
    {
        public System.Guid Id { get; set; }

        public string Name { get; set; }
    }
}
