using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class LogManager
    {
        #region Methods
        public static string GetLogPropertyToString(ConnectionLogEntity entity, string propertyName, ConnectionLogGridDateKind dateKind)
        {
            return LogService.GetLogPropertyToString(entity, propertyName, dateKind);
        }

        public static void LogDebug(Exception exception)
        {
            LogService.LogDebug(exception);
        }

        public static void LogDebug(Exception exception, bool showMessage)
        {
            LogDebug(exception, showMessage, false);
        }

        public static void LogDebug(string message)
        {
            LogService.LogInfo(message);
        }

        public static void LogDebug(string message, DebugLevel level)
        {
            LogService.LogDebug(message, level);
        }

        public static void LogConnectionClosed(LogConnectionClosedInfo info, bool allowOffline)
        {
            if (allowOffline && OfflineManager.IsOffline)
            {
                OfflineManager.LogConnectionClosed(info);
                return;
            }

            LogService.LogConnection("Connection closed", info);
            DataSourceService.DataSource?.Log.LogConnectionClosed(info);
        }

        public static void LogConnectionInformation(LogConnectionInformationInfo info, bool allowOffline)
        {
            if (allowOffline && OfflineManager.IsOffline)
            {
                OfflineManager.LogConnectionInformation(info);
                return;
            }

            LogService.LogConnection("Connection information", info);
        }

        public static void LogConnectionOpened(LogConnectionOpenedInfo info, bool allowOffline)
        {
            if (allowOffline && OfflineManager.IsOffline)
            {
                OfflineManager.LogConnectionOpened(info);
                return;
            }

            LogService.LogConnection("Connection opened", info);
            DataSourceService.DataSource?.Log.LogConnectionOpened(info);
        }

        public static void LogCredentialsSentToPlugin(Connection connection, bool allowOffline)
        {
            var info = new LogCredentialsSentToPluginInfo(connection, DataSourceService.DataSource?.ID.ToString(), connection?.RepositoryID, null);
            if (allowOffline && OfflineManager.IsOffline)
            {
                OfflineManager.LogCredentialsSentToPlugin(info);
                return;
            }

            LogService.LogConnection("Credentials sent to add-on", info);
        }

        public static void LogMacroScriptToolExecution(LogMacroScriptToolExecutionInfo info)
        {
            if (OfflineManager.IsOffline)
            {
                OfflineManager.LogMacroScriptToolExecution(info);
                return;
            }

            LogService.LogConnection("Macro, script or tool executed", info);
        }

        public static void LogVPNClosed(LogVPNClosedInfo info)
        {
            if (OfflineManager.IsOffline)
            {
                OfflineManager.LogVPNClosed(info);
                return;
            }

            LogService.LogConnection("VPN closed", info);
        }

        public static void LogVPNOpened(LogVPNOpenedInfo info)
        {
            if (OfflineManager.IsOffline)
            {
                OfflineManager.LogVPNOpened(info);
                return;
            }

            LogService.LogConnection("VPN opened", info);
        }

        public static void LogInfo(string message)
        {
            LogService.LogInfo(message);
        }

        public static void LogSilentError(Exception exception)
        {
            LogService.LogError(exception);
        }

        public static void LogSilentError(string message)
        {
            LogService.LogError(message);
        }

        public static void LogDebug(Exception exception, bool showMessage, bool silent)
        {
            LogService.LogDebug(exception);
            if (showMessage && !silent && exception != null)
            {
                UIService.ShowErrorMessage(exception.Message);
            }
        }

        public static void LogError(Exception exception)
        {
            LogService.LogError(exception);
        }

        public static void LogSilentError(Exception exception, bool writeToFile)
        {
            if (writeToFile)
            {
                LogService.LogError(exception);
            }
            else
            {
                LogService.LogDebug(exception);
            }
        }

        public static void LogSilentError(string message, bool writeToFile)
        {
            if (writeToFile)
            {
                LogService.LogError(message);
            }
            else
            {
                LogService.LogDebug(new Exception(message));
            }
        }

        public static void LogReportOpened(ReportDescriptor report)
        {
            LogService.LogInfo(string.Format("Report opened: {0}", report.Title));
        }

        public static void LogInvalidLicense(Connection connection, ProductLicense.ProductTypes productType)
        {
            LogService.LogError(string.Format("{0} ({1})", RegistrationService.GetNotLicensedWarningMessage(productType), connection?.Name));
        }

        public static void LogSilentErrorWithoutErrorHandling(Exception exception)
        {
            LogService.LogError(exception);
        }

        public static void LogError(string message)
        {
            LogService.LogError(message);
        }
        #endregion

        public static void LogTemporaryAccessRequestApproved(AccessRequestEntity request)
        {
            LogTemporaryAccessRequest("Temporary access request approved", request);
        }

        public static void LogTemporaryAccessRequestCancelled(AccessRequestEntity request)
        {
            LogTemporaryAccessRequest("Temporary access request cancelled", request);
        }

        public static void LogTemporaryAccessRequestDenied(AccessRequestEntity request)
        {
            LogTemporaryAccessRequest("Temporary access request denied", request);
        }

        public static void LogTemporaryAccessRequestSent(AccessRequestEntity request)
        {
            LogTemporaryAccessRequest("Temporary access request sent", request);
        }

        private static void LogTemporaryAccessRequest(string message, AccessRequestEntity request)
        {
            var connection = request == null ? null : EngineCurrencyManager.DataSourceEngine?.FindConnection(request.ConnectionID);
            LogService.LogConnection(message, new LogConnectionInformationInfo(connection, ConnectionService.DataSourceID, connection?.RepositoryID, request == null ? null : request.RequestedAction + ": " + request.AuthorizationMessage));
        }

        public static void LogConnectionCheckedIn(Connection connection)
        {
            LogService.LogConnection("Entry checked in", new LogConnectionInformationInfo(connection, ConnectionService.DataSourceID, connection?.RepositoryID, null));
        }

        public static void LogConnectionCheckedOut(Connection connection, string comment, DateTime? expirationTimeUtc)
        {
            LogService.LogConnection("Entry checked out", new LogConnectionInformationInfo(connection, ConnectionService.DataSourceID, connection?.RepositoryID, expirationTimeUtc.HasValue ? comment + " (until " + expirationTimeUtc.Value.ToString("u") + ")" : comment));
        }

        public static void LogConnectionPropertiesViewed(Connection connection)
        {
            LogService.LogConnection("Entry properties viewed", new LogConnectionInformationInfo(connection, ConnectionService.DataSourceID, connection?.RepositoryID, null));
        }

        public static void LogConnectionShortcutAdded(Connection connection)
        {
            LogService.LogConnection("Entry shortcut added", new LogConnectionInformationInfo(connection, ConnectionService.DataSourceID, connection?.RepositoryID, connection?.Group));
        }

        public static void LogConnectionViewed(Connection connection, string message, OpenSessionComment prompt, ConnectionLogMessage logMessage)
        {
            LogService.LogConnection(message, new LogConnectionInformationInfo(connection, ConnectionService.DataSourceID, connection?.RepositoryID, logMessage.ToString()));
        }

        public static void LogExportAll(bool includeCredentials, bool withMasterKey, LogConnectionExportedFormat format)
        {
            LogService.LogInfo("Export of all entries (" + format + (includeCredentials ? ", credentials included" : string.Empty) + (withMasterKey ? ", protected by a master key" : string.Empty) + ")");
        }
    }
}
