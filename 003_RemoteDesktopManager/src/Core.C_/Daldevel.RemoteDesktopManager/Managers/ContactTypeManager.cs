/*
 * Forwards contact type lookups and contact credential editing to ContactTypeService.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    static class ContactTypeManager
    {
        internal static ContactTypeDescriptor[] Descriptors
            => ContactTypeService.Descriptors;

        /// <summary>
        /// contactType is a plain int rather than an enum, and it is passed on together with
        /// subType as given.
        /// </summary>
        internal static ContactTypeDescriptor Find(int contactType, string subType) => ContactTypeService.Find(contactType, subType);

        internal static void EditContactCredentials(global::RemoteDesktopManager.AddOn.CredentialInfo credentialInfo, bool isViewMode) => ContactTypeService.EditContactCredentials(credentialInfo, isViewMode);
    }
}
