namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The offline cache kept in its own file (.cfb), in place of the first compound-file format.
    /// </summary>
    public class OpenMCDFOfflineEngine : BaseOfflineEngine
    {
        #region Constructors
        public OpenMCDFOfflineEngine(ConnectionEngine engine)
            : base(engine)
        {
        }
        #endregion

        #region Properties
        protected override string FileExtension => ".cfb";
        #endregion
    }
}
