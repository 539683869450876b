/*
 * Base type for running a session tool against a target session.
 */
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    public abstract class BaseSessionToolRunner
    {
        public abstract ToolExecuteResult Execute(Connection sessionToolConnection, Connection session);
    }
}
