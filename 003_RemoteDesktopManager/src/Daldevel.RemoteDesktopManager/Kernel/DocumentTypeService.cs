using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The kinds of documents, one descriptor each.
    /// </summary>
    public static class DocumentTypeService
    {
        #region Members
        private static DocumentTypeDescriptor[] descriptors;
        #endregion

        #region Properties
        public static DocumentTypeDescriptor[] Descriptors => descriptors ?? (descriptors = DescriptorService.CreateAll<DocumentTypeDescriptor>());
        #endregion
    }
}
