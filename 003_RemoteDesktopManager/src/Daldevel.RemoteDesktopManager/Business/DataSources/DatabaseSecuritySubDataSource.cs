namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The security of a data source kept in a database: users and rights are in the database's own tables.
    /// </summary>
    public class DatabaseSecuritySubDataSource : SecuritySubDataSource
    {
        #region Properties
        public override bool IsSupported => true;
        #endregion
    }
}
