using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Writes the application log (a text file in the local application folder) and formats the entries of a data source's log.
    /// </summary>
    public static class LogService
    {
        #region Fields
        private static readonly object fileLock = new object();
        #endregion

        #region Properties
        public static string LogFileName => Path.Combine(FileService.LocalApplicationDirectory, "RemoteDesktopManager.log");
        #endregion

        #region Methods
        public static void LogDebug(Exception exception)
        {
            Trace.WriteLine(FormatLine("Debug", exception?.ToString()));
        }

        public static void LogDebug(string message, DebugLevel level)
        {
            if (level == DebugLevel.Error)
            {
                Write("Error", message);
                return;
            }

            Trace.WriteLine(FormatLine(level.ToString(), message));
        }

        public static void LogError(Exception exception)
        {
            Write("Error", exception?.ToString());
        }

        public static void LogError(string message)
        {
            Write("Error", message);
        }

        public static void LogInfo(string message)
        {
            Write("Info", message);
        }

        public static void LogConnection(string action, Business.LogConnectionInfo info)
        {
            if (info == null)
            {
                return;
            }

            var text = $"{action}: {info.Connection?.Name} [{info.Connection?.ID}] data source {info.DataSourceID}, repository {info.RepositoryID}";
            if (!string.IsNullOrEmpty(info.Message))
            {
                text += " - " + info.Message;
            }

            if (!string.IsNullOrEmpty(info.Comment))
            {
                text += " - " + info.Comment;
            }

            Write("Info", text);
        }

        /// <summary>
        /// The text of a property of a log entry; dates are shown in local time, in UTC or as a UTC timestamp as the grid asks.
        /// </summary>
        public static string GetLogPropertyToString(ConnectionLogEntity entity, string propertyName, ConnectionLogGridDateKind dateKind)
        {
            if (entity == null || string.IsNullOrEmpty(propertyName))
            {
                return string.Empty;
            }

            var property = typeof(ConnectionLogEntity).GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (property == null)
            {
                return string.Empty;
            }

            var value = property.GetValue(entity);
            if (value is DateTime date)
            {
                return FormatDate(entity, propertyName, date, dateKind);
            }

            if (value is TimeSpan timeSpan)
            {
                return timeSpan.ToString(@"hh\:mm\:ss");
            }

            return value?.ToString() ?? string.Empty;
        }

        private static string FormatDate(ConnectionLogEntity entity, string propertyName, DateTime date, ConnectionLogGridDateKind dateKind)
        {
            if (dateKind == ConnectionLogGridDateKind.Local || dateKind == ConnectionLogGridDateKind.Unknown)
            {
                return date.ToString();
            }

            var utcProperty = typeof(ConnectionLogEntity).GetProperty(propertyName + "UTC", BindingFlags.Public | BindingFlags.Instance);
            var utcDate = utcProperty?.GetValue(entity) as DateTime? ?? date.ToUniversalTime();
            if (dateKind == ConnectionLogGridDateKind.Timestamp)
            {
                return utcDate.ToString("yyyy-MM-dd HH:mm:ss");
            }

            return utcDate.ToString() + " UTC";
        }

        private static string FormatLine(string level, string message)
        {
            return string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}", DateTime.Now, level, message);
        }

        private static void Write(string level, string message)
        {
            var line = FormatLine(level, message);
            Trace.WriteLine(line);
            lock (fileLock)
            {
                try
                {
                    File.AppendAllText(LogFileName, line + Environment.NewLine);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
        #endregion
    }
}
