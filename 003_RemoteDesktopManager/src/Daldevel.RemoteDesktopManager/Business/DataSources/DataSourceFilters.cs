namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The filters that a data source puts on what the user sees: the departments (top groups) the user is kept to.
    /// </summary>
    public class DataSourceFilters
    {
        #region Properties
        public string[] Departments { get; set; } = new string[0];

        public bool HasDepartments => this.Departments != null && this.Departments.Length > 0;
        #endregion
    }
}
