/*
 * Passes exception classification and handling through to ErrorService without logic of its own.
 * The generic members are constrained to Exception types, and the message and error-code lists are
 * params arrays.
 */
using Daldevel.RemoteDesktopManager.Kernel;
using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class ErrorManager
    {
        /// <summary>
        /// Because messages is a params array, a call with no messages passes an empty array rather
        /// than null.
        /// </summary>
        internal static T AsException<T>(Exception exception, params string[] messages) where T : Exception
        {
            return ErrorService.AsException<T>(exception, messages);
        }

        internal static bool HandleError(Exception exception)
        {
            return ErrorService.HandleError(exception);
        }

        internal static bool IsException<T>(Exception exception, params string[] messages) where T : Exception
        {
            return ErrorService.IsException<T>(exception, messages);
        }

        internal static bool IsSqlConnectionTypeException(Exception exception)
        {
            return ErrorService.IsSqlConnectionTypeException(exception);
        }

        /// <summary>
        /// A call with no codes passes an empty Int32 array to the service; what that means is
        /// decided there.
        /// </summary>
        internal static bool IsSQLException(Exception exception, params Int32[] errorCodes)
        {
            return ErrorService.IsSQLException(exception, errorCodes);
        }
    }
}
