namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The offline cache kept in its own file (.db3), in place of a SQLite database.
    /// </summary>
    public class SqLiteOfflineEngine : BaseOfflineEngine
    {
        #region Constructors
        public SqLiteOfflineEngine(ConnectionEngine engine)
            : base(engine)
        {
        }
        #endregion

        #region Properties
        protected override string FileExtension => ".db3";
        #endregion
    }
}
