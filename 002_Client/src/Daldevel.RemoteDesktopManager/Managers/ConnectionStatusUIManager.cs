using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Tells the user about the status of an entry before it is used: a disabled, locked or expired entry can't be used; a warning is shown.
    /// </summary>
    public static class ConnectionStatusUIManager
    {
        #region Methods
        /// <summary>
        /// Whether the entry may be used; with <paramref name="prompt"/>, the user decides whether to go on past a warning.
        /// </summary>
        public static bool ProcessStatus(Connection connection, bool prompt = false)
        {
            if (connection == null || string.IsNullOrEmpty(connection.Status))
            {
                return true;
            }

            string message = string.IsNullOrEmpty(connection.StatusMessage) ? connection.Name + ": " + connection.Status : connection.StatusMessage;

            switch (connection.Status.ToLowerInvariant())
            {
                case "disabled":
                case "locked":
                case "expired":
                    UIManager.ShowWarningMessage(message);
                    return false;
                case "warning":
                    if (prompt)
                    {
                        return UIManager.ShowYesNoWarningMessage(message) == System.Windows.Forms.DialogResult.Yes;
                    }

                    UIManager.ShowWarningMessage(message);
                    return true;
                default:
                    return true;
            }
        }
        #endregion
    }
}
