using System.Linq;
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

        public static ContactTypeDescriptor Find(int contactType, string subType)
        {
            return DescriptorService.Find(Descriptors, contactType, subType) ?? Descriptors.OfType<ContactTypeDefaultDescriptor>().FirstOrDefault();
        }

        /// <summary>
        /// Lets the user see, or change, the credentials of a contact.
        /// </summary>
        public static void EditContactCredentials(global::RemoteDesktopManager.AddOn.CredentialInfo credentialInfo, bool isViewMode)
        {
            UIService.EditContactCredentials(credentialInfo, isViewMode);
        }
    }
}
