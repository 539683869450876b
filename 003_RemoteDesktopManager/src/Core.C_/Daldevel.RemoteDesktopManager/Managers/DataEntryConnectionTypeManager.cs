using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers 
{
    static class DataEntryConnectionTypeManager
    {
        internal static DataEntryConnectionTypeDescriptor[] Descriptors
            => DataEntryConnectionTypeService.Descriptors;

        internal static void SuppliedLoginCredentials(Connection connection, OpenSessionComment comment)
        {
            DataEntryConnectionTypeService.SuppliedLoginCredentials(connection, comment);
        }

        internal static void TouchLoginCredentials(Connection connection,
            OpenSessionComment prompt)
        {
            DataEntryConnectionTypeService.TouchLoginCredentials(connection, prompt);
        }
    }
}
