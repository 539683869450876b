namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The offline cache kept in its own file (.cfb2), in place of the second compound-file format.
    /// </summary>
    public class OpenMCDFv2OfflineEngine : BaseOfflineEngine
    {
        #region Constructors
        public OpenMCDFv2OfflineEngine(ConnectionEngine engine)
            : base(engine)
        {
        }
        #endregion

        #region Properties
        protected override string FileExtension => ".cfb2";
        #endregion
    }
}
