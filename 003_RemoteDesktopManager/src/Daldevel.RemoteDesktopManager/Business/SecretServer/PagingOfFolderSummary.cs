namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    /// <summary>
    /// One page of the folders that the Secret Server REST API lists.
    /// </summary>
    public class PagingOfFolderSummary
    {
        public int? BatchCount { get; set; }
        public int? CurrentPage { get; set; }
        public bool? HasNext { get; set; }
        public bool? HasPrev { get; set; }
        public int? NextSkip { get; set; }
        public int? PageCount { get; set; }
        public int? PrevSkip { get; set; }
        public FolderSummary[] Records { get; set; }
        public string Severity { get; set; }
        public int? Skip { get; set; }
        public (string direction, string name, int? priority)[] SortBy { get; set; }
        public bool? Success { get; set; }
        public int? Take { get; set; }
        public int? Total { get; set; }
    }
}
