using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The kinds of data entries and how they are shown.
    /// </summary>
    public static class DataEntryConnectionTypeService
    {
        #region Fields
        private static DataEntryConnectionTypeDescriptor[] descriptors;
        #endregion

        #region Properties
        public static DataEntryConnectionTypeDescriptor[] Descriptors => descriptors ?? (descriptors = DescriptorService.CreateAll<DataEntryConnectionTypeDescriptor>());
        #endregion

        #region Methods
        /// <summary>
        /// How a data entry with the display mode given is shown: in its own window when asked to open externally, otherwise as a data entry in the program.
        /// </summary>
        public static ConnectionDisplayMode GetDataEntryDisplayMode(ConnectionDisplayMode displayMode)
        {
            switch (displayMode)
            {
                case ConnectionDisplayMode.External:
                case ConnectionDisplayMode.Undocked:
                    return ConnectionDisplayMode.External;
                default:
                    return ConnectionDisplayMode.DataEntry;
            }
        }
        #endregion

        public static DataEntryConnectionTypeDescriptor Find(DataEntryConnectionType dataEntryType, string subType)
        {
            return DescriptorService.Find(Descriptors, (int)dataEntryType, subType);
        }

        public static void TouchCopyDomain(Connection connection, OpenSessionComment comment, string prompt = null)
        {
            LogTouch("Domain copied", connection, prompt);
        }

        public static void TouchCopyOneTimePassword(Connection connection, OpenSessionComment comment, string prompt = null)
        {
            LogTouch("One-time password copied", connection, prompt);
        }

        public static void TouchCopyPassword(Connection connection, OpenSessionComment comment, string prompt = null)
        {
            LogTouch("Password copied", connection, prompt);
        }

        public static void TouchCopyUserName(Connection connection, OpenSessionComment comment, string prompt = null)
        {
            LogTouch("User name copied", connection, prompt);
        }

        public static void TouchViewPassword(Connection connection, OpenSessionComment comment, string prompt = null)
        {
            LogTouch("Password viewed", connection, prompt);
        }

        public static void TouchLoginCredentials(Connection connection, OpenSessionComment comment, string prompt = null)
        {
            LogTouch("Login credentials used", connection, prompt);
        }

        public static void SuppliedLoginCredentials(Connection connection, OpenSessionComment comment, string prompt = null)
        {
            LogTouch("Login credentials supplied", connection, prompt);
        }

        private static void LogTouch(string action, Connection connection, string prompt)
        {
            if (connection == null)
            {
                return;
            }

            LogService.LogConnection(action, new LogConnectionInformationInfo(connection, ConnectionService.DataSourceID, connection.RepositoryID, prompt));
        }
    }
}
