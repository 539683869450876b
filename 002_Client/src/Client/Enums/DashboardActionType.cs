namespace Client.Enums
{
    /// <summary>
    /// The actions that a dashboard view offers as buttons for the selected entry.
    /// </summary>
    public enum DashboardActionType
    {
        OPEN_SESSION,
        CLOSE_SESSION,
        VIEW,
        VIEW_PASSWORD,
        VIEW_OTP,
        VIEW_DOCUMENT,
        UPDATE_DOCUMENT,
        SAVE_DOCUMENT_AS,
        NAVIGATE_URL,
        CHECK_IN,
        CHECK_OUT,
        REVOKE_TEMPORARY_ACCESS,
        COPY_USERNAME_PASSWORD,
        COPY_USERNAME,
        COPY_PASSWORD,
        COPY_OTP,
        COPY_DOMAIN,
        SELECT_ENTRY_IN_NAVIGATION_PANE,
        ADD_ENTRY,
        ADD_SESSION,
        ADD_FOLDER,
        ADD_DATA_ENTRY,
        ADD_CREDENTIALS,
        PROPERTIES,
        ADMIN_VAULT_SETTINGS,
        ADMIN_SYSTEM_SETTINGS
    }
}
