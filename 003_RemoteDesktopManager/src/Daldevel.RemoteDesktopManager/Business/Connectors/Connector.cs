using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    /// <summary>
    /// Opens an entry of a kind of session.
    /// </summary>
    public class Connector
    {
        #region Constructors
        public Connector(ConnectionTypeDescriptor descriptor)
        {
            this.Descriptor = descriptor;
        }
        #endregion

        #region Properties
        public ConnectionTypeDescriptor Descriptor { get; }
        #endregion

        #region Methods
        public virtual void Connect(Connection connection)
        {
            ConnectionService.OpenConnection(connection);
        }
        #endregion
    }
}
