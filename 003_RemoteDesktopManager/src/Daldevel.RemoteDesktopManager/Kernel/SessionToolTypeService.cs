using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The kinds of session tools, one descriptor each.
    /// </summary>
    public static class SessionToolTypeService
    {
        #region Members
        private static SessionToolConnectionTypeDescriptor[] descriptors;
        #endregion

        #region Properties
        public static SessionToolConnectionTypeDescriptor[] Descriptors => descriptors ?? (descriptors = DescriptorService.CreateAll<SessionToolConnectionTypeDescriptor>());
        #endregion
    }
}
