/*
 * Add-on tool with menu text and an SVG name, whose Execute returns a ToolExecuteResult.
 */
namespace RemoteDesktopManager.AddOn
{
    public interface IApplicationToolAddOn : IAddOn
    {

        string MenuText { get; }
        string SvgName { get; }
        ToolExecuteResult Execute();
    }
}
