namespace RemoteDesktopManager.AddOn
{
    public interface ISessionToolAddOn : IAddOn
    {
        string MenuText { get; }

        bool SupportMultiSelect { get; }

        string SvgName { get; }
        /// <summary>
        /// Launch the application
        /// </summary>
        /// <param name="session">The session used with application</param>
        ToolExecuteResult Execute(ISession session);

        ToolExecuteResult[] Execute(ISession[] sessions);

        bool IsEnabled(ISession session);

        bool IsEnabled(ISession[] sessions);
    }
}
