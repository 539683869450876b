using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The connector that opens the entries of a kind of session.
    /// </summary>
    public static class ConnectorFactory
    {
        #region Methods
        public static Connector ConnectorForConnectionTypeDescriptor(ConnectionTypeDescriptor descriptor)
        {
            if (descriptor is NativeSshShellConnectionTypeDescriptor)
            {
                return new NativeSshShellConnector(descriptor);
            }

            return new Connector(descriptor);
        }
        #endregion
    }
}
