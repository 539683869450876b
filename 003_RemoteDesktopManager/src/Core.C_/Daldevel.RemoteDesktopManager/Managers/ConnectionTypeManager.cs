/*
 * Answers questions about connection types by forwarding each call to ConnectionTypeService. This
 * covers finding descriptors, checking what a type supports, and reading or setting host
 * credentials and private keys for an entry. Lookups come in two shapes: one takes a Connection,
 * the other a ConnectionType with a sub-type string, so callers without an entry can still query a
 * type.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Managers 
{
    static class ConnectionTypeManager
    {
        /// <summary>
        /// Evaluated on each access; nothing is cached here.
        /// </summary>
        internal static ConnectionTypeDescriptor[] Descriptors
            => ConnectionTypeService.Descriptors;

        /// <summary>
        /// Looks up by the whole entry; the overload below takes a type and a sub-type instead.
        /// </summary>
        internal static ConnectionTypeDescriptor Find(Connection connection)
        {
            return ConnectionTypeService.Find(connection);
        }

        internal static ConnectionTypeDescriptor Find(ConnectionType connectionType, string subType) => ConnectionTypeService.Find(connectionType, subType);

        internal static bool SupportFullScreen(ConnectionType connectionType, string subType) => ConnectionTypeService.SupportFullScreen(connectionType, subType);

        internal static bool SupportSessionRecording(ConnectionType connectionType, string subType) => ConnectionTypeService.SupportSessionRecording(connectionType, subType);

        internal static BaseConnectionTypeDescriptor GetDescriptor(Connection connection)
        {
            return ConnectionTypeService.GetDescriptor(connection);
        }

        internal static string GetHost(Connection connection)
        {
            return ConnectionTypeService.GetHost(connection);
        }

        /// <summary>
        /// Each GetHost* credential read and GetPrivateKey takes resolving, which is true when
        /// omitted. GetHost and GetHostHasPromptForCredentials take no such flag.
        /// </summary>
        internal static CredentialInfo GetHostCredentialInfo(Connection connection, bool resolving = true)
        {
            return ConnectionTypeService.GetHostCredentialInfo(connection, resolving);
        }

        internal static string GetHostDomain(Connection connection, bool resolving = true)
        {
            return ConnectionTypeService.GetHostDomain(connection, resolving);
        }

        internal static bool GetHostHasPromptForCredentials(Connection connection)
        {
            return ConnectionTypeService.GetHostHasPromptForCredentials(connection);
        }

        internal static string GetHostPassword(Connection connection, bool resolving = true)
        {
            return ConnectionTypeService.GetHostPassword(connection, resolving);
        }

        internal static string GetHostUserName(Connection connection, bool resolving = true)
        {
            return ConnectionTypeService.GetHostUserName(connection, resolving);
        }

        internal static DataPrivateKey GetPrivateKey(Connection connection, bool resolving = true)
        {
            return ConnectionTypeService.GetPrivateKey(connection, resolving);
        }

        /// <summary>
        /// Keyed only by type and the isExternal flag, with no sub-type, unlike SupportOpen,
        /// SupportFullScreen and SupportSessionRecording.
        /// </summary>
        internal static bool SupportSecureGatewayUsage(ConnectionType connectionType, bool isExternal)
        {
            return ConnectionTypeService.SupportSecureGatewayUsage(connectionType, isExternal);
        }

        internal static string GetTypeName(Connection connection)
        {
            return ConnectionTypeService.GetTypeName(connection);
        }

        /// <summary>
        /// Counterpart of GetPrivateKey; the key object is handed on as given.
        /// </summary>
        internal static void SetPrivateKey(Connection connection, DataPrivateKey privateKey)
        {
            ConnectionTypeService.SetPrivateKey(connection, privateKey);
        }

        internal static bool SupportOpen(ConnectionType connectionType, string connectionSubType)
        {
            return ConnectionTypeService.SupportOpen(connectionType, connectionSubType);
        }

        /// <summary>
        /// Takes the whole entry rather than a type and a sub-type.
        /// </summary>
        internal static bool SupportNavigateTo(Connection connection)
        {
            return ConnectionTypeService.SupportNavigateTo(connection);
        }
    }
}
