namespace Client.Enums
{
    /// <summary>
    /// The pages that the secondary part of a dashboard view can show.
    /// </summary>
    public enum DashboardViewsOption
    {
        ENTRIES,
        PASSWORD_LIST,
        OVERVIEW,
        ROOT_OVERVIEW,
        DOCUMENTATION,
        ATTACHMENTS,
        REFERENCED_BY,
        MACRO_SCRIPT_TOOLS,
        MANAGEMENT_TOOLS,
        ASSET,
        LOGS,
        RECORDINGS,
        PERMISSIONS
    }
}
