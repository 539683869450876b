using System;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Finds an exception of a kind in an exception and its inner exceptions, and logs the errors that reach the top.
    /// </summary>
    public static class ErrorService
    {
        #region Methods
        public static T AsException<T>(Exception exception, params string[] messages) where T : Exception
        {
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current is AggregateException aggregate)
                {
                    var found = aggregate.InnerExceptions.Select(e => AsException<T>(e, messages)).FirstOrDefault(e => e != null);
                    if (found != null)
                    {
                        return found;
                    }
                }

                if (current is T match && (messages.Length == 0 || messages.Any(m => match.Message.IndexOf(m, StringComparison.OrdinalIgnoreCase) >= 0)))
                {
                    return match;
                }
            }

            return null;
        }

        public static bool HandleError(Exception exception)
        {
            Trace.WriteLine(exception.ToString());
            return false;
        }

        public static bool IsException<T>(Exception exception, params string[] messages) where T : Exception
        {
            return AsException<T>(exception, messages) != null;
        }

        public static bool IsSqlConnectionTypeException(Exception exception)
        {
            return AsException<DbException>(exception) != null;
        }

        public static bool IsSQLException(Exception exception, params int[] errorCodes)
        {
            var sqlException = AsException<DbException>(exception);
            return sqlException != null && (errorCodes.Length == 0 || errorCodes.Contains(sqlException.ErrorCode));
        }
        #endregion
    }
}
