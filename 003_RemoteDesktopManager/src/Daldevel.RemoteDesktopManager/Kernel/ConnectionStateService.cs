using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The check-outs and edit locks of the entries of the current data source.
    /// </summary>
    public static class ConnectionStateService
    {
        #region Properties
        public static ConnectionStateInformationDetail[] ConnectionStateInformations { get; private set; } = new ConnectionStateInformationDetail[0];

        public static int CheckoutCount => ConnectionStateInformations.Count(s => s.State == ConnectionStateType.CheckedOut);

        public static bool IsSupported => State?.IsSupported ?? false;

        private static StateSubDataSource State => DataSourceService.DataSource?.State;
        #endregion

        #region Methods
        /// <summary>
        /// Removes the edit lock when the current user holds it; true when it was removed.
        /// </summary>
        public static bool ClearCurrentUserLockEdit(ConnectionStateInformationDetail lockEdit)
        {
            if (lockEdit == null || State == null || !IsCurrentUser(lockEdit))
            {
                return false;
            }

            return State.ReleaseLockEdit(lockEdit.ConnectionID);
        }

        public static bool HasCheckedOutEntriesByUser(Guid userInfoID)
        {
            return ConnectionStateInformations.Any(s => s.State == ConnectionStateType.CheckedOut && s.CreationUserInfoID == userInfoID);
        }

        public static bool IsAutomaticCheckOut(Connection connection)
        {
            return IsSupported && connection != null && Root(connection).Security.CheckOutAutomatic;
        }

        public static bool IsCheckedOut(Connection connection, bool activeOnly)
        {
            return connection != null && State?.GetCheckOut(Root(connection).ID.ToString(), activeOnly) != null;
        }

        public static bool IsCheckedOutByOtherUser(Connection connection, bool activeOnly)
        {
            if (connection == null || State == null)
            {
                return false;
            }

            var checkOut = State.GetCheckOut(Root(connection).ID.ToString(), activeOnly);
            return checkOut != null && !IsCurrentUser(checkOut);
        }

        public static bool IsCheckOutCommentRequired(Connection connection)
        {
            return connection != null && Root(connection).Security.CheckOutCommentRequired;
        }

        public static bool IsCheckOutFromCurrentUser(Connection connection)
        {
            if (connection == null || State == null)
            {
                return false;
            }

            var checkOut = State.GetCheckOut(Root(connection).ID.ToString(), true);
            return checkOut != null && IsCurrentUser(checkOut);
        }

        public static bool IsCheckOutRequired(Connection connection)
        {
            return IsSupported && connection != null && Root(connection).Security.CheckOutRequired;
        }

        public static bool IsConnectionTypeAllowedForCheckOut(Connection connection)
        {
            return connection != null && connection.ConnectionType != ConnectionType.Group;
        }

        public static bool IsNotSupportedCheckOut(Connection connection)
        {
            return connection == null || connection.IsPrivate || connection.IsTemplate;
        }

        /// <summary>
        /// An entry that must be checked out may be changed only by the user who checked it out.
        /// </summary>
        public static bool IsRequiredCheckOutFulfilled(Connection connection)
        {
            return !IsCheckOutRequired(connection) || IsCheckOutFromCurrentUser(connection);
        }

        public static void LockEdit(Connection connection)
        {
            if (IsSupported)
            {
                State.LockEdit(connection);
            }
        }

        public static void RefreshConnectionStates()
        {
            ConnectionStateInformations = State?.GetStates() ?? new ConnectionStateInformationDetail[0];
        }

        /// <summary>
        /// Before an action on an entry that must be checked out: false when another user holds it, a check-out is made when the entry asks for an automatic one.
        /// </summary>
        public static bool VerifyCheckOutBeforeAction(Connection connection)
        {
            if (connection == null || !IsSupported)
            {
                return true;
            }

            if (IsCheckedOutByOtherUser(connection, true))
            {
                return false;
            }

            if (IsAutomaticCheckOut(connection) && !IsCheckedOut(connection, true))
            {
                State.CheckOut(Root(connection), string.Empty, null);
                RefreshConnectionStates();
            }

            return IsRequiredCheckOutFulfilled(connection);
        }

        private static bool IsCurrentUser(ConnectionStateInformationDetail detail)
        {
            return detail.CreationUserInfoID == SecurityService.UserInfoID && string.Equals(detail.CreationLoggedUserName, Environment.UserName, StringComparison.OrdinalIgnoreCase);
        }

        private static Connection Root(Connection connection)
        {
            return connection.IsChild ? connection.Parent : connection;
        }
        #endregion
    }
}
