/*
 * Keeps the temporary access requests for connections and drives their life cycle through dialogs
 * and the data source. The per-connection mode and authorizers are worked out by using a child's
 * parent, then the root connection or the inherited groups. A cached array of all requests is
 * reloaded by RefreshCache, which a 30-second timer also calls. GetAccessRequests starts that
 * timer when it is not running, and RefreshCache stops it during a load and starts it again
 * afterward. Approve, deny and cancel share one order: IsRequestReadyForUpdate, LockRequest, the
 * dialog or confirmation, the data source call, then UnlockRequest in a finally block before the
 * success message and log. ValidateTemporaryAccess is where a connection action checks the cache
 * for an approval or starts a new request.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Forms;
using MsgResources = Daldevel.RemoteDesktopManager.Properties.MsgResources;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class TemporaryAccessManager
    {
        public const string REQUESTED_TO_ADMIN_ID = "93CEF4C5-B871-45AA-912C-A6C8C6673E62";
        public const string REQUESTED_TO_ALL_ID = "0E825E9E-5138-454C-A825-7775A8C9772B";

        /// <summary>
        /// One shared timer for the whole class; GetAccessRequests sets its interval and Elapsed
        /// handler, so nothing ticks until that method or RefreshCache has run.
        /// </summary>
        private static readonly System.Timers.Timer refreshTimer = new System.Timers.Timer();

        /// <summary>
        /// Holds every request from the data source, newest RequestedDate first, with no per-user
        /// filter. It stays null until RefreshCache first runs, and a failed refresh leaves it
        /// unchanged.
        /// </summary>
        public static AccessRequestEntity[] AccessRequestsCache { get; private set; }

        /// <summary>
        /// When a data source exists, it must be ready and its access requests loaded. When none
        /// exists, IsSupported is false, so the result is false either way.
        /// </summary>
        public static bool IsReady
        {
            get
            {
                if (ConnectionManager.DataSource != null)
                {
                    if (!ConnectionManager.DataSource.IsReady || !ConnectionManager.DataSource.IsAccessRequestReady)
                    {
                        return false;
                    }
                }
                return IsSupported && !OfflineManager.IsOffline && ConnectionManager.IsReady;
            }
        }

        /// <summary>
        /// Needs a data source, a current repository other than the none repository, and a data
        /// source that supports access requests.
        /// </summary>
        public static bool IsSupported { get { return ConnectionManager.DataSource != null && !RepositoryManager.IsNoneRepositoryCurrent && ConnectionManager.DataSource.IsAccessRequestSupported; } }

        public static void ApproveRequest(AccessRequestEntity request)
        {
            // The ID is taken before the dialog because the dialog's return value replaces request
            // and is null when the user dismisses it.
            var id = request.ID;

            if (!IsRequestReadyForUpdate(request))
            {
                return;
            }

            // The lock is taken before the dialog opens, so IsRequestReadyForUpdate can turn away
            // other users who load the request as locked while it is being answered.
            LockRequest(id.ToGuid());

            request = UIService.PromptTemporaryAccessResponseDialog(request, AccessRequestStatus.Approved);

            try
            {
                // This null check sits inside the try so that a dismissed dialog still reaches the
                // finally block and unlocks the request.
                if (request == null)
                {
                    return;
                }

                // The approver recorded is the current Windows user name, and the message and
                // expiration date come from the dialog's result.
                ConnectionManager.DataSource.ApproveAccessRequest(id.ToGuid(), request.AuthorizationMessage, SecurityManager.CurrentWindowsUserName, request.AuthorizationExpirationDate);
            }
            catch (Exception ex)
            {
                UIService.ShowErrorMessage(MsgResources.AnErrorOccuredWhileApprovingTheRequest);
                LogManager.LogSilentError(ex);
                // This return skips the success message and log, but the finally block still
                // unlocks the request.
                return;
            }
            finally
            {
                UnlockRequest(id.ToGuid());
            }

            UIService.ShowMessage(MsgResources.TheRequestHasBeenApproved);
            LogManager.LogTemporaryAccessRequestApproved(request);
        }

        public static bool CanApproveRequest(AccessRequestEntity request)
        {
            // Even an administrator cannot approve their own request. Otherwise the rule is
            // IsRequestedToCurrentUserRole, which is always true for administrators.
            return !IsRequestedByCurrentUser(request) && IsRequestedToCurrentUserRole(request);
        }

        public static void CancelRequest(AccessRequestEntity request)
        {
            if (!IsRequestReadyForUpdate(request))
            {
                return;
            }

            LockRequest(request.ID.ToGuid());

            try
            {
                // Unlike approve and deny, the confirmation is inside the try, so answering no
                // returns through the finally block and unlocks the request.
                if (!UIService.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToCancelThisAccessRequest))
                {
                    return;
                }

                ConnectionManager.DataSource.UpdateAccessRequestStatus(request.ID.ToGuid(), AccessRequestStatus.Cancelled);
            }
            catch (Exception ex)
            {
                UIService.ShowErrorMessage(MsgResources.AnErrorOccuredWhileCancellingTheRequest);
                LogManager.LogSilentError(ex);
                return;
            }
            finally
            {
                UnlockRequest(request.ID.ToGuid());
            }

            UIService.ShowMessage(MsgResources.TheRequestHasBeenCancelled);
            LogManager.LogTemporaryAccessRequestCancelled(request);
        }

        public static bool CheckForAccessApproved(Guid connectionID, AccessRequestAction action)
        {
            // Reads the cache without refreshing it. The UTC expiration is turned into local time
            // before being compared with DateTime.Now. Example: an expiration of 14:00 UTC at
            // UTC-5 is 09:00 local, so at 08:30 local this returns true.
            return GetAccessRequests().Any(request => request.RequestedUserID.ToGuid() == SecurityManager.UserInfoID && request.ConnectionID.ToGuid() == connectionID && request.RequestedAction == action && request.Status == AccessRequestStatus.Approved &&
                                                      request.AuthorizationExpirationDate.HasValue && DateTime.Now < request.AuthorizationExpirationDate.Value.ToLocalTime());
        }

        public static bool CreateRequest(Guid connectionID, AccessRequestAction action)
        {
            AccessRequestEntity request;

            try
            {
                // The dialog is inside the try, so an exception from the dialog is reported the
                // same way as a failed send. A null result means the user backed out, and false is
                // returned with no message.
                request = UIService.PromptTemporaryAccessRequestDialog(connectionID, action);

                if (request == null)
                {
                    return false;
                }

                ConnectionManager.DataSource.CreateAccessRequest(request);
            }
            catch (Exception ex)
            {
                UIService.ShowErrorMessage(MsgResources.AnErrorOccuredWhileSendingTheRequest);
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return false;
            }

            UIService.ShowMessage(MsgResources.TheRequestHasBeenSent);
            LogManager.LogTemporaryAccessRequestSent(request);
            return true;
        }

        public static void DenyRequest(AccessRequestEntity request)
        {
            var id = request.ID;

            if (!IsRequestReadyForUpdate(request))
            {
                return;
            }

            LockRequest(id.ToGuid());

            // The same flow as ApproveRequest, except that no expiration date is collected or
            // sent.
            request = UIService.PromptTemporaryAccessResponseDialog(request, AccessRequestStatus.Denied);

            try
            {
                if (request == null)
                {
                    return;
                }

                ConnectionManager.DataSource.DenyAccessRequest(id.ToGuid(), request.AuthorizationMessage, SecurityManager.CurrentWindowsUserName);
            }
            catch (Exception ex)
            {
                UIService.ShowErrorMessage(MsgResources.AnErrorOccuredWhileDenyingTheRequest);
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return;
            }
            finally
            {
                UnlockRequest(id.ToGuid());
            }

            UIService.ShowMessage(MsgResources.TheRequestHasBeenDenied);
            LogManager.LogTemporaryAccessRequestDenied(request);
        }

        public static void EnsureRequestNotExpired(AccessRequestEntity request)
        {
            try
            {
                // Only requests still being processed or already approved can expire; requests in
                // any other status are left alone.
                if (request.Status != AccessRequestStatus.Procesing && request.Status != AccessRequestStatus.Approved)
                {
                    return;
                }

                // Either date having passed is enough. A null AuthorizationExpirationDate leaves
                // only RequestedExpirationDate to decide. Only the data source is updated: the
                // entity passed in keeps its status.
                if ((request.AuthorizationExpirationDate != null && request.AuthorizationExpirationDate < DateTime.UtcNow) ||
                    request.RequestedExpirationDate < DateTime.UtcNow)
                {
                    ConnectionManager.DataSource.UpdateAccessRequestStatus(request.ID.ToGuid(), AccessRequestStatus.Expired);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so that one bad request does not abort the
                // ForEach pass in RefreshCache.
                LogManager.LogSilentError(ex);
            }
        }

        public static AccessRequestEntity GetAccessRequest(Guid id)
        {
            try
            {
                // Reads straight from the data source, bypassing the cache, and returns null on
                // any error.
                return ConnectionManager.DataSource.GetAccessRequest(id);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                return null;
            }
        }

        public static AccessRequestEntity[] GetAccessRequests(bool refreshCache = false)
        {
            if (!refreshTimer.Enabled)
            {
                // 30000 ms is 30 seconds between refreshes.
                refreshTimer.Interval = 30000;
                // Removing the handler before adding it keeps exactly one subscription, even if
                // the timer was stopped and this block runs again.
                refreshTimer.Elapsed -= RefreshTimerOnTick;
                refreshTimer.Elapsed += RefreshTimerOnTick;
                refreshTimer.Start();
            }

            if (refreshCache && !RefreshCache())
            {
                // A requested refresh that fails gives an empty array rather than the stale cache.
                return new AccessRequestEntity[0];
            }

            var filteredRequestList = new List<AccessRequestEntity>();
            if (AccessRequestsCache == null)
            {
                return filteredRequestList.ToArray();
            }

            foreach (var request in AccessRequestsCache)
            {
                // Keeps requests addressed to the current user or their roles, plus the user's own
                // requests. Administrators get every request, because IsRequestedToCurrentUserRole
                // is always true for them. Cache order, newest first, is kept.
                if (IsRequestedToCurrentUserRole(request) || IsRequestedByCurrentUser(request))
                {
                    filteredRequestList.Add(request);
                }
            }

            return filteredRequestList.ToArray();
        }

        /// <summary>
        /// Unlike the other lookups, this one refreshes the cache by default, so each call reaches
        /// the data source. A null user gives an empty array.
        /// </summary>
        public static AccessRequestEntity[] GetActiveAccessRequests(Guid connectionID, Guid? userID, bool refreshCache = true)
        {
            if (userID == null)
            {
                return new AccessRequestEntity[0];
            }

            return GetAccessRequests(refreshCache).Where(r => r.ConnectionID.ToGuid() == connectionID && r.RequestedUserID.ToGuid() == userID && r.IsActive())
                                                 .ToArray();
        }

        /// <summary>
        /// Picks the largest duration bucket that does not exceed the span. Example: 2 days passes
        /// the 1-day test but not the 3-day one, so it gives Day. Anything under an hour, including
        /// zero or negative spans, gives ThirtyMinutes.
        /// </summary>
        public static TemporaryAccessDurationLength GetEnumValueTimeSpan(TimeSpan timeSpan)
        {
            if (timeSpan >= TimeSpan.FromDays(7))
            {
                return TemporaryAccessDurationLength.Week;
            }
            if (timeSpan >= TimeSpan.FromDays(3))
            {
                return TemporaryAccessDurationLength.ThreeDays;
            }
            if (timeSpan >= TimeSpan.FromDays(1))
            {
                return TemporaryAccessDurationLength.Day;
            }
            if (timeSpan >= TimeSpan.FromHours(3))
            {
                return TemporaryAccessDurationLength.ThreeHours;
            }
            if (timeSpan >= TimeSpan.FromHours(1))
            {
                return TemporaryAccessDurationLength.Hour;
            }

            return TemporaryAccessDurationLength.ThirtyMinutes;
        }

        public static TemporaryAccessAuthorizer GetTemporaryAccessAuthorizer(Connection connection)
        {
            // Without a connection or a root connection, no authorizer applies.
            if (connection == null || !RootConnectionManager.HasRootConnection)
            {
                return TemporaryAccessAuthorizer.None;
            }

            // A child connection takes its security settings from its parent.
            if (connection.IsChild && connection.Parent != null)
            {
                connection = connection.Parent;
            }

            switch (connection.Security.TemporaryAccessAuthorizer)
            {
                case TemporaryAccessAuthorizer.None:
                    return TemporaryAccessAuthorizer.None;
                case TemporaryAccessAuthorizer.Administrators:
                    return TemporaryAccessAuthorizer.Administrators;
                case TemporaryAccessAuthorizer.Inherit:
                    // Inherit takes the root connection's setting. If the root is also Inherit,
                    // the result is None.
                    return RootConnectionManager.RootConnection.Security.TemporaryAccessAuthorizer != TemporaryAccessAuthorizer.Inherit ? RootConnectionManager.RootConnection.Security.TemporaryAccessAuthorizer : TemporaryAccessAuthorizer.None;
                case TemporaryAccessAuthorizer.Custom:
                    // Custom walks the inherited groups from the last element to the first. Null,
                    // Inherit and Custom groups are skipped, and the first group set to None or
                    // Administrators decides. Custom is therefore never returned.
                    var groups = GroupConnectionTypeManager.GetInheritedGroups(connection);

                    for (int i = groups.Length - 1; i > -1; i--)
                    {
                        var group = groups[i];

                        if (group == null)
                        {
                            continue;
                        }

                        switch (group.Security.TemporaryAccessAuthorizer)
                        {
                            case TemporaryAccessAuthorizer.Inherit:
                                continue;
                            case TemporaryAccessAuthorizer.Custom:
                                continue;
                            case TemporaryAccessAuthorizer.None:
                                return TemporaryAccessAuthorizer.None;
                            case TemporaryAccessAuthorizer.Administrators:
                                return TemporaryAccessAuthorizer.Administrators;
                        }
                    }
                    break;
            }

            // Reached when no group decides, so the default is None.
            return TemporaryAccessAuthorizer.None;
        }

        /// <summary>
        /// Follows the same walk as GetTemporaryAccessAuthorizer but returns authorizer ID lists.
        /// The Inherit case returns the root's IDs without checking the root's own setting. Every
        /// case that resolves to nothing gives an empty array.
        /// </summary>
        public static string[] GetTemporaryAccessCustomAuthorizers(Connection connection)
        {
            if (connection == null || !RootConnectionManager.HasRootConnection)
            {
                return new string[0];
            }

            if (connection.IsChild && connection.Parent != null)
            {
                connection = connection.Parent;
            }

            switch (connection.Security.TemporaryAccessAuthorizer)
            {
                case TemporaryAccessAuthorizer.None:
                    return new string[0];
                case TemporaryAccessAuthorizer.Administrators:
                    // Administrators returns the IDs stored on this connection itself.
                    return connection.Security.TemporaryAccessAuthorizerIDs;
                case TemporaryAccessAuthorizer.Inherit:
                    return RootConnectionManager.RootConnection.Security.TemporaryAccessAuthorizerIDs;
                case TemporaryAccessAuthorizer.Custom:
                    var groups = GroupConnectionTypeManager.GetInheritedGroups(connection);

                    for (int i = groups.Length - 1; i > -1; i--)
                    {
                        var group = groups[i];

                        if (group == null)
                        {
                            continue;
                        }

                        switch (group.Security.TemporaryAccessAuthorizer)
                        {
                            case TemporaryAccessAuthorizer.Inherit:
                                continue;
                            case TemporaryAccessAuthorizer.Custom:
                                continue;
                            case TemporaryAccessAuthorizer.None:
                                return new string[0];
                            case TemporaryAccessAuthorizer.Administrators:
                                // Returns the IDs of the first group, from the end, that is set to
                                // Administrators.
                                return group.Security.TemporaryAccessAuthorizerIDs;
                        }
                    }
                    break;
            }

            return new string[0];
        }

        /// <summary>
        /// Follows the same resolution pattern for the mode. Secured walks the groups until one
        /// says Authorized or Deny. Every unresolved case falls back to Deny, which turns temporary
        /// access off.
        /// </summary>
        public static TemporaryAccessMode GetTemporaryAccessMode(Connection connection)
        {
            if (connection == null || !RootConnectionManager.HasRootConnection)
            {
                return TemporaryAccessMode.Deny;
            }

            if (connection.IsChild && connection.Parent != null)
            {
                connection = connection.Parent;
            }

            switch (connection.Security.TemporaryAccessMode)
            {
                case TemporaryAccessMode.Authorized:
                    return TemporaryAccessMode.Authorized;
                case TemporaryAccessMode.Deny:
                    return TemporaryAccessMode.Deny;
                case TemporaryAccessMode.Inherit:
                    return RootConnectionManager.RootConnection.Security.TemporaryAccessMode != TemporaryAccessMode.Inherit ? RootConnectionManager.RootConnection.Security.TemporaryAccessMode : TemporaryAccessMode.Deny;
                case TemporaryAccessMode.Secured:
                    var groups = GroupConnectionTypeManager.GetInheritedGroups(connection);

                    for (int i = groups.Length - 1; i > -1; i--)
                    {
                        var group = groups[i];

                        if (group == null)
                        {
                            continue;
                        }

                        switch (group.Security.TemporaryAccessMode)
                        {
                            case TemporaryAccessMode.Inherit:
                                continue;
                            case TemporaryAccessMode.Secured:
                                continue;
                            case TemporaryAccessMode.Authorized:
                                return TemporaryAccessMode.Authorized;
                            case TemporaryAccessMode.Deny:
                                return TemporaryAccessMode.Deny;
                        }
                    }
                    break;
            }

            return TemporaryAccessMode.Deny;
        }

        /// <summary>
        /// The inverse of GetEnumValueTimeSpan. Each span sits exactly on that method's lower
        /// bound, so converting a duration to a span and back gives the same value. Unknown values
        /// give 30 minutes.
        /// </summary>
        public static TimeSpan GetTimeSpanFromEnumValue(TemporaryAccessDurationLength duration)
        {
            switch (duration)
            {
                case TemporaryAccessDurationLength.ThirtyMinutes:
                    return new TimeSpan(0, 30, 0);
                case TemporaryAccessDurationLength.Hour:
                    return new TimeSpan(1, 0, 0);
                case TemporaryAccessDurationLength.ThreeHours:
                    return new TimeSpan(3, 0, 0);
                case TemporaryAccessDurationLength.Day:
                    return new TimeSpan(1, 0, 0, 0);
                case TemporaryAccessDurationLength.ThreeDays:
                    return new TimeSpan(3, 0, 0, 0);
                case TemporaryAccessDurationLength.Week:
                    return new TimeSpan(7, 0, 0, 0);
            }
            return new TimeSpan(0, 30, 0);
        }

        public static bool IsRequestedByCurrentUser(AccessRequestEntity request)
        {
            return request.RequestedUserID.ToGuid() == SecurityManager.UserInfoID;
        }

        public static bool IsRequestedToCurrentUserRole(AccessRequestEntity request)
        {
            // Administrators count as authorizers for every request.
            if (SecurityManager.IsAdministrator)
            {
                return true;
            }

            // A request normally names one user or role ID. The all-authorizers constant instead
            // expands to the connection's custom authorizer IDs. If the connection is not found,
            // that list is empty and only administrators match.
            var listUserID = new List<string> { request.RequestedToID };
            if (request.RequestedToID == REQUESTED_TO_ALL_ID)
            {
                listUserID = GetTemporaryAccessCustomAuthorizers(EngineCurrencyManager.DataSourceEngine.FindConnection(request.ConnectionID)).ToList();
            }

            // A direct user match is an exact string comparison with Guid.ToString(), which is
            // lowercase with hyphens.
            if (listUserID.Contains(SecurityManager.UserInfoID.ToString()))
            {
                return true;
            }

            foreach (var userID in listUserID)
            {
                // Otherwise each ID is looked up as a role, and the current user qualifies when
                // the role's name is among their current roles.
                var role = RoleManager.GetRole(userID, false, true);

                if (role != null && SecurityManager.CurrentRoles.Contains(role.UserSecurity.Name))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsRequestReadyForUpdate(AccessRequestEntity request)
        {
            // A null request is rejected silently, with no message.
            if (request == null)
            {
                return false;
            }

            // A lock held by the current user does not block, so the same user can reopen a
            // request they locked. The check uses the entity's loaded state rather than refetching
            // it.
            if (request.Locked && !string.Equals(request.LockedByID, SecurityManager.UserInfoIDValue))
            {
                UIService.ShowErrorMessage(MsgResources.ThisRequestIsCurrentlyBeingProcessedByAnotherUser);
                return false;
            }

            // Only requests still being processed can be answered or cancelled. The message names
            // the current status through its localized enum text.
            if (request.Status != AccessRequestStatus.Procesing)
            {
                UIService.ShowErrorMessage(string.Format(MsgResources.ThisRequestIsAlreadyX, LocalizationManager.GetEnumText(request.Status)));
                return false;
            }

            return true;
        }

        public static bool IsTemporaryAccessAllowed(Connection connection)
        {
            if (connection == null || !IsReady)
            {
                return false;
            }

            // Substitutes the parent here as GetTemporaryAccessMode also does, so the result is
            // the same either way. Temporary access is in effect only when the mode resolves to
            // Authorized and the manager is ready.
            if (connection.IsChild && connection.Parent != null)
            {
                connection = connection.Parent;
            }

            return GetTemporaryAccessMode(connection) == TemporaryAccessMode.Authorized;
        }

        /// <summary>
        /// Lock and unlock failures are only logged, so callers carry on whether or not the lock
        /// was taken.
        /// </summary>
        public static void LockRequest(Guid id)
        {
            try
            {
                ConnectionManager.DataSource.LockAccessRequest(id);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }

        public static bool RefreshCache()
        {
            // Stopping the timer keeps it from raising another Elapsed while this load runs, and
            // the finally block restarts the 30-second interval from now.
            refreshTimer.Stop();
            try
            {
                // When not ready, the current cache is kept, or an empty one is created, and this
                // still counts as success.
                if (!IsReady)
                {
                    if (AccessRequestsCache == null)
                    {
                        AccessRequestsCache = new AccessRequestEntity[0];
                    }

                    return true;
                }

                // Each loaded request first passes through EnsureRequestNotExpired, which can mark
                // it Expired in the data source, before sorting by RequestedDate newest first.
                AccessRequestsCache = ConnectionManager.DataSource.GetAccessRequests().ForEach(EnsureRequestNotExpired).OrderByDescending(x => x.RequestedDate).ToArray();

                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                // On failure the cache keeps its previous contents.
                return false;
            }
            finally
            {
                refreshTimer.Start();
            }
        }

        public static bool RequestPreviouslyDenied(Guid connectionID, AccessRequestAction action)
        {
            // Only the current user's most recent request for this connection and action counts,
            // ordered by AuthorizationDate. Example: a Denied request followed by a later Approved
            // one gives false.
            var lastRequest = GetAccessRequests().Where(request => request.RequestedUserID.ToGuid() == SecurityManager.UserInfoID && request.ConnectionID.ToGuid() == connectionID && request.RequestedAction == action).
                                                  OrderByDescending(r => r.AuthorizationDate).FirstOrDefault();
            return lastRequest != null && lastRequest.Status == AccessRequestStatus.Denied;
        }

        public static bool RequestWaitingForApproval(Guid connectionID, AccessRequestAction action)
        {
            // True when any of the current user's requests for this connection and action is still
            // being processed. The check reads the cache without refreshing it.
            return GetAccessRequests().Any(request => request.RequestedUserID.ToGuid() == SecurityManager.UserInfoID && request.ConnectionID.ToGuid() == connectionID &&
                                                      request.RequestedAction == action && request.Status == AccessRequestStatus.Procesing);
        }

        public static bool RevokeTemporaryAccess(AccessRequestEntity request)
        {
            // Revoking skips IsRequestReadyForUpdate and the lock. It marks the request Expired
            // directly and logs it as cancelled.
            if (!UIService.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToRevokeYourTemporaryAccessRightToThisEntry))
            {
                return false;
            }

            try
            {
                ConnectionManager.DataSource.UpdateAccessRequestStatus(request.ID.ToGuid(), AccessRequestStatus.Expired);
            }
            catch (Exception ex)
            {
                UIService.ShowErrorMessage(MsgResources.AnErrorOccuredWhileRevokingYourRightsToThisEntry);
                LogManager.LogSilentError(ex);
                return false;
            }


            UIService.ShowMessage(MsgResources.YourTemporaryAccessRightHasBeenRevoked);
            LogManager.LogTemporaryAccessRequestCancelled(request);

            // The refresh removes the revoked approval from the cache, so CheckForAccessApproved
            // stops finding it.
            RefreshCache();

            return true;
        }

        public static void StartRequestProcedure(Guid connectionID, AccessRequestAction action)
        {
            // A pending request takes priority, so no second request can be sent while one is
            // waiting. After that, a previous denial changes the question asked. Both checks use
            // the cache as it stands.
            if (RequestWaitingForApproval(connectionID, action))
            {
                UIService.ShowWarningMessage(MsgResources.ARequestForThisActionIsCurrentlyWaitingForApproval);
                return;
            }

            if (RequestPreviouslyDenied(connectionID, action))
            {
                if (UIService.ShowYesNoQuestionMessage(MsgResources.ARequestForThisActionWasPreviouslyDeniedDoYouWantToSendAnotherRequest) == DialogResult.Yes)
                {
                    CreateRequest(connectionID, action);
                }

                return;
            }

            if (UIService.ShowYesNoQuestionMessage(MsgResources.YouDoNotHaveTheRightsToPerformThisActionWouldYouLikeToSendARequestToGetTemporaryAccess) == DialogResult.Yes)
            {
                CreateRequest(connectionID, action);
            }
        }

        public static void UnlockRequest(Guid id)
        {
            try
            {
                ConnectionManager.DataSource.UnlockAccessRequest(id);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }
        }

        public static TemporaryAccessResult ValidateTemporaryAccess(Connection connection, AccessRequestAction action, bool showPrompt = true, bool refreshCache = false)
        {
            // When temporary access is not in effect for the connection, this returns Allow
            // without looking at any request.
            if (!IsTemporaryAccessAllowed(connection))
            {
                return TemporaryAccessResult.Allow;
            }

            if (refreshCache)
            {
                RefreshCache();
            }

            // An approved, unexpired request for this user, connection and action gives
            // AlreadyApproved.
            if (CheckForAccessApproved(connection.ID, action))
            {
                return TemporaryAccessResult.AlreadyApproved;
            }

            // With prompting turned off and no approval found, the result is Allow.
            if (!showPrompt)
            {
                return TemporaryAccessResult.Allow;
            }

            StartRequestProcedure(connection.ID, action);
            // Process is returned whether or not the user chose to send a request.
            return TemporaryAccessResult.Process;
        }

        private static void RefreshTimerOnTick(object sender, EventArgs eventArgs)
        {
            // No SynchronizingObject is set on the timer, so Elapsed fires on a thread-pool
            // thread. The refresh is therefore handed to ThreadManager.Invoke instead of running
            // directly.
            ThreadManager.Invoke(() => { RefreshCache(); });
        }
    }
}
