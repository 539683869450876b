using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ConnectionStateManager
    {
        #region Properties
        public static ConnectionStateInformationDetail[] ConnectionStateInformations => ConnectionStateService.ConnectionStateInformations;

        public static int CheckoutCount => ConnectionStateService.CheckoutCount;

        public static bool IsCheckoutSupported => ConnectionStateService.IsSupported;

        public static bool IsSupported => ConnectionStateService.IsSupported;
        #endregion

        #region Methods
        public static bool ClearCurrentUserLockEdit(ConnectionStateInformationDetail lockEdit) => ConnectionStateService.ClearCurrentUserLockEdit(lockEdit);

        public static bool HasCheckedOutEntriesByUser(Guid userInfoID) => ConnectionStateService.HasCheckedOutEntriesByUser(userInfoID);

        public static bool IsAutomaticCheckOut(Connection connection) => ConnectionStateService.IsAutomaticCheckOut(connection);

        public static bool IsCheckedOut(Connection connection, bool activeOnly) => ConnectionStateService.IsCheckedOut(connection, activeOnly);

        public static bool IsCheckedOutByOtherUser(Connection connection, bool activeOnly) => ConnectionStateService.IsCheckedOutByOtherUser(connection, activeOnly);

        public static bool IsCheckOutCommentRequired(Connection connection) => ConnectionStateService.IsCheckOutCommentRequired(connection);

        public static bool IsCheckOutFromCurrentUser(Connection connection) => ConnectionStateService.IsCheckOutFromCurrentUser(connection);

        public static bool IsCheckOutRequired(Connection connection) => ConnectionStateService.IsCheckOutRequired(connection);

        public static bool IsConnetionTypeAllowedForCheckOut(Connection connection) => ConnectionStateService.IsConnectionTypeAllowedForCheckOut(connection);

        public static bool IsNotSupportedCheckOut(Connection connection) => ConnectionStateService.IsNotSupportedCheckOut(connection);

        public static bool IsRequiredCheckOutFulfilled(Connection connection) => ConnectionStateService.IsRequiredCheckOutFulfilled(connection);

        public static void LockEdit(Connection connection) => ConnectionStateService.LockEdit(connection);

        public static void RefreshConnectionStates() => ConnectionStateService.RefreshConnectionStates();

        public static bool VerifyCheckOutBeforeAction(Connection connection) => ConnectionStateService.VerifyCheckOutBeforeAction(connection);
        #endregion
    }
}
