using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The kinds of synchronizers, one descriptor each, and the synchronizer entries being run.
    /// </summary>
    public static class SyncTypeService
    {
        #region Members
        private static SyncTypeDescriptor[] descriptors;
        #endregion

        #region Properties
        public static SyncTypeDescriptor[] Descriptors => descriptors ?? (descriptors = DescriptorService.CreateAll<SyncTypeDescriptor>());

        public static List<Connection> SyncConnections { get; } = new List<Connection>();
        #endregion
    }
}
