namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// The English text of the background tasks.
    /// </summary>
    public static class TaskResources
    {
        public static string RefreshExternalCredentialsTask_Category => "Refresh";
        public static string RefreshExternalCredentialsTask_DisplayName => "Refresh external credentials";
        public static string RefreshExternalCredentialsTask_MinutesToRun_Description => "The number of minutes between two refreshes of the external credentials (0: never).";
        public static string RefreshExternalCredentialsTask_MinutesToRun_DisplayName => "Minutes between refreshes";
    }
}
