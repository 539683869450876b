namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// An entry that refers to another one, and whether it does through its own properties or through an override.
    /// </summary>
    public class LinkedConnectionInfo
    {
        #region Constructors
        public LinkedConnectionInfo(Business.Connection connection, LinkedConnectionInfoOrigin origin)
        {
            this.Connection = connection;
            this.Origin = origin;
        }
        #endregion

        #region Properties
        public Business.Connection Connection { get; }

        public LinkedConnectionInfoOrigin Origin { get; }
        #endregion
    }
}
