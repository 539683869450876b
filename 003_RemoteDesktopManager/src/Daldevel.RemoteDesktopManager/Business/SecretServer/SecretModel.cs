using System;

namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    /// <summary>
    /// A Secret Server secret with its fields, as its REST API gives it.
    /// </summary>
    public class SecretModel
    {
        public int? AccessRequestWorkflowMapID { get; set; }
        public bool? Active { get; set; }
        public bool? AllowOwnersUnrestrictedSshCommands { get; set; }
        public bool? AutoChangeEnabled { get; set; }
        public string AutoChangeNextPassword { get; set; }
        public bool? CheckedOut { get; set; }
        public bool? CheckOutChangePasswordEnabled { get; set; }
        public bool? CheckOutEnabled { get; set; }
        public int? CheckOutIntervalMinutes { get; set; }
        public int? CheckOutMinutesRemaining { get; set; }
        public string CheckOutUserDisplayName { get; set; }
        public int? CheckOutUserID { get; set; }
        public int? DoubleLockID { get; set; }
        public bool? EnableInheritPermissions { get; set; }
        public bool? EnableInheritSecretPolicy { get; set; }
        public int? FailedPasswordChangeAttempts { get; set; }
        public int? FolderID { get; set; }
        public int? ID { get; set; }
        public bool? IsDoubleLock { get; set; }
        public bool? IsOutOfSync { get; set; }
        public bool? IsRestricted { get; set; }
        public RestSecretItem[] Items { get; set; }
        public DateTime? LastHeartBeatCheck { get; set; }
        public string LastHeartBeatStatus { get; set; }
        public DateTime? LastPasswordChangeAttempt { get; set; }
        public int? LauncherConnectAsSecretID { get; set; }
        public string Name { get; set; }
        public string OutOfSyncReason { get; set; }
        public int? PasswordTypeWebScriptID { get; set; }
        public bool? ProxyEnabled { get; set; }
        public bool? RequiresApprovalForAccess { get; set; }
        public bool? RequiresComment { get; set; }
        public string[] ResponseCodes { get; set; }
        public bool? RestrictSshCommands { get; set; }
        public int? SecretPolicyID { get; set; }
        public int? SecretTemplateID { get; set; }
        public string SecretTemplateName { get; set; }
        public bool? SessionRecordingEnabled { get; set; }
        public int? SiteID { get; set; }
    }
}
