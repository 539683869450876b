namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// The English text of the user interface.
    /// </summary>
    public static class UIResources
    {
        public static string gbLocalDataSource => "Local Data Source";
        public static string gbActiveTime => "Active Time";
        public static string gbConnectionLogID => "Log ID";
        public static string gbConnectionType => "Entry Type";
        public static string gbDatabaseUsername => "Logged User";
        public static string gbDuration => "Duration";
        public static string gbEndDate => "End Date";
        public static string gbLogDate => "Date";
        public static string gbMachine => "Machine";
        public static string gbOnCloseComment => "Closing Comment";
        public static string gbOnOpenComment => "Opening Comment";
        public static string gbSQLPermissionReport => "SQL Permission Report";
        public static string gbTicketNumber => "Ticket Number";
        public static string gbUserName => "User Name";
        public static string gbVault => "Vault";
        public static string lblConnection => "Entry";
        public static string lblEntry => "Entry";
        public static string lblFolder => "Folder";
        public static string lblGrantDeny => "Grant/Deny";
        public static string lblMessage => "Message";
        public static string lblNoDataToDisplay => "No data to display";
        public static string lblObject => "Object";
        public static string lblPermission => "Permission";
        public static string lblRevoke => "Revoke";
        public static string lblRole => "Role";
        public static string lblState => "State";
        public static string lblUserName => "User Name";
        public static string mnuReport => "Report";
        public static string gbOneTimePassword => "One Time Password";
        public static string gbContact => "Contact";
        public static string lblParent => "Parent";
        public static string lblParentConnection => "Parent Entry";
        public static string lblUnParent => "Unparent";
        public static string lblUnParentConnection => "Unparent Entry";
        public static string mnuConvertWithTemplate => "Convert with Template";
        public static string mnuConvertWithType => "Convert with Type";
        public static string mnuExtractContact => "Extract Contact";
        public static string mnuExtractCredentialEntry => "Extract Credential Entry";
        public static string mnuExtractVPN => "Extract VPN";
        public static string pnlApply => "Apply";
        public static string pnlChangeType => "Change Type";
        public static string pnlCredentialEntry => "Credential Entry";
        public static string pnlHomeVPN => "VPN";
        public static string gbPersonalVault => "Personal Vault";
        public static string lblForced => "Forced";
        public static string lblMB => "MB";
        public static string lblViewEntryComment => "View Entry Comment";
        public static string lblCredentialsViewedComment => "Credentials Viewed Comment";
        public static string gbSecretServerCredentials => "Secret Server Credentials";
        public static string butBuyEnterpriseEdition => "Buy Enterprise Edition";
        public static string butRequestTrial => "Request Trial";
        public static string butClose => "Close";
        public static string lblCancel => "Cancel";
        public static string lblOpen => "Open";
        public static string lblSave => "Save";
        public static string butCalling => "Calling";
        public static string butDuoPush => "Send Me a Push";
        public static string butPhone => "Call Me";
        public static string butSendSMS => "Send SMS";
        public static string butSending => "Sending";
        public static string butUseThisDevice => "Use this device";
        public static string lblHardwareTokenPasscode => "Hardware token passcode";
        public static string lblHidePassword => "Hide password";
        public static string lblNoSelectedDevice => "No selected device";
        public static string lblPasscode => "Passcode";
        public static string lblRevealPassword => "Reveal password";
        public static string lblSent => "Sent";
        public static string lblYouAreNotEnrolled => "You are not enrolled";
        public static string gbBeyondTrustPasswordSafe2FA => "BeyondTrust Password Safe 2FA";
        public static string lblCode => "Code";
    }
}
