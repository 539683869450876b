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

        /// <summary>
        /// Whether quick scripts can be run on the entry's session: the terminal sessions (SSH, Telnet ...).
        /// </summary>
        public static bool IsQuickScriptSupported(Connection connection)
        {
            switch (connection?.ConnectionType)
            {
                case ConnectionType.SSHShell:
                case ConnectionType.SSHShellScript:
                case ConnectionType.Telnet:
                case ConnectionType.TelnetRLogin:
                case ConnectionType.Terminal:
                    return true;
                default:
                    return false;
            }
        }

        public static SessionToolConnectionTypeDescriptor Find(SessionToolConnectionType connectionType, string subType)
        {
            return DescriptorService.Find(Descriptors, (int)connectionType, subType);
        }
    }
}
