// The namespace that DashboardWarning.cs imports; none of its types is called yet.
namespace Daldevel.RemoteDesktopManager.CommonSourceCode.DaldevelUtils.Helpers
{
}
