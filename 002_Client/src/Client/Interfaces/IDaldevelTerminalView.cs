using Daldevel.Protocols;

namespace Client.Interfaces
{
    /// <summary>
    /// An embedded view that shows a terminal session.
    /// </summary>
    public interface IDaldevelTerminalView
    {
        ITerminalView Terminal { get; }
    }
}
