using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The kinds of contacts, one descriptor each.
    /// </summary>
    public static class ContactTypeService
    {
        #region Members
        private static ContactTypeDescriptor[] descriptors;
        #endregion

        #region Properties
        public static ContactTypeDescriptor[] Descriptors => descriptors ?? (descriptors = DescriptorService.CreateAll<ContactTypeDescriptor>());
        #endregion
    }
}
