namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class LogFilter
    {
        public System.Guid? ConnectionID { get; set; }

        public ConnectionLogGridDateKind DateKind { get; set; }

        public System.DateTime? EndDate { get; set; }

        public System.DateTime? EndDateUTC { get; set; }

        public string LoggedUserName { get; set; }

        public string Message { get; set; }

        public string RepositoryID { get; set; }

        public System.DateTime? StartDate { get; set; }

        public System.DateTime? StartDateUTC { get; set; }

        public string UserName { get; set; }
    }
}
