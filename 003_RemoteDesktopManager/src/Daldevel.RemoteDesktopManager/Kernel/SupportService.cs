using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Whether this program can handle a kind of entry.
    /// </summary>
    public static class SupportService
    {
        #region Methods
        /// <summary>
        /// Whether the kind is known here and, for a kind that opens sessions, its sessions can be opened, embedded or in their own program.
        /// </summary>
        public static bool IsSupported(BaseConnectionTypeDescriptor descriptor)
        {
            return descriptor != null && (descriptor.SupportEmbedded || descriptor.SupportExternal
                || !ConnectionDefinitionService.IsSessionType(new Connection { ConnectionType = descriptor.ConnectionType }));
        }
        #endregion
    }
}
