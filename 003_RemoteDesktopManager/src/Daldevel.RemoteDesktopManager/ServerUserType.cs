namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The kind of a server user account.
    /// </summary>
    public enum ServerUserType
    {
        Default,
        Secret,
        None,
        NotAssigned,
        Local,
        Domain,
        Windows,
        Password,
        SQLServer,
        SQLServerAzure,
        SQLSever,
        MultipleSQLSever,
        SqlServer,
        SqlServerWithMembershipProvider,
        Office365Local
    }
}
