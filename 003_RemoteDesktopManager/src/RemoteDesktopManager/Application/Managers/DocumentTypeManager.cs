/*
 * Exposes the document type descriptors from DocumentTypeService; each read goes back to the
 * service.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class DocumentTypeManager
    {
        internal static DocumentTypeDescriptor[] Descriptors => DocumentTypeService.Descriptors;
    }
}
