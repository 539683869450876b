/*
 * Forwards data entry type lookups to DataEntryConnectionTypeService, along with the login, domain
 * and one-time password actions, each of which takes the entry and an OpenSessionComment.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers 
{
    static class DataEntryConnectionTypeManager
    {
        internal static DataEntryConnectionTypeDescriptor[] Descriptors
            => DataEntryConnectionTypeService.Descriptors;

        /// <summary>
        /// The caller's OpenSessionComment object itself is handed on, so the caller and the
        /// service work on the same instance.
        /// </summary>
        internal static void SuppliedLoginCredentials(Connection connection, OpenSessionComment comment)
        {
            DataEntryConnectionTypeService.SuppliedLoginCredentials(connection, comment);
        }

        internal static void TouchLoginCredentials(Connection connection,
            OpenSessionComment prompt)
        {
            DataEntryConnectionTypeService.TouchLoginCredentials(connection, prompt);
        }

        /// <summary>
        /// Looks up by data entry type and sub-type, the same shape as the other Find methods.
        /// </summary>
        internal static DataEntryConnectionTypeDescriptor Find(DataEntryConnectionType dataEntryType, string subType) => DataEntryConnectionTypeService.Find(dataEntryType, subType);

        internal static void TouchCopyDomain(Connection connection, OpenSessionComment comment) => DataEntryConnectionTypeService.TouchCopyDomain(connection, comment);

        internal static void TouchCopyOneTimePassword(Connection connection, OpenSessionComment comment) => DataEntryConnectionTypeService.TouchCopyOneTimePassword(connection, comment);
    }
}
